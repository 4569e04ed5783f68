/*
 * Holds a database name with a checked flag, both plain fields.
 */
using Formula;

namespace Formula
{
    public class TintWiseDB
    {
        public string Name;
        public bool ISchecked;
    }
}

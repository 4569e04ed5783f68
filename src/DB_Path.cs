/*
 * Pairs a display name with a database path in two public fields.
 */
using Formula;

namespace Formula
{
    public class DB_Path
    {
        public string Name;
        public string Path;
    }
}

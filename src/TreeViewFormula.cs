/*
 * Bundles a WinForms tree view and node with a levels collection, a list of per-level flags, a
 * counter and three switches, all exposed as plain get/set properties with no logic of their own.
 */
using System.Collections.Generic;

namespace Formula
{
    public class TreeViewFormula
    {
        System.Windows.Forms.TreeNode _TreeNode;

        System.Windows.Forms.TreeView _TreeView;
        LevelsCollection _LevColl;

        /// <summary>
        /// Starts as an empty list rather than null, so callers can add flags without assigning a
        /// list first.
        /// </summary>
        List<bool> _LevelFlags = new List<bool>();
        int _Lap;
        /// <summary>
        /// All three Key switches default to true; nothing in this class reads them.
        /// </summary>
        bool _Key1 = true;
        bool _Key2 = true;
        bool _Key3 = true;

        public LevelsCollection LevColl
        {
            get { return _LevColl; }
            set { _LevColl = value; }
        }
        public List<bool> LevelFlags
        {
            get { return _LevelFlags; }
            set { _LevelFlags = value; }
        }
        public int Lap
        {
            get { return _Lap; }
            set { _Lap = value; }
        }
        public System.Windows.Forms.TreeNode TreeNode
        {
            get { return _TreeNode; }
            set { _TreeNode = value; }
        }
        public bool Key1
        {
            get { return _Key1; }
            set { _Key1 = value; }
        }
        public bool Key2
        {
            get { return _Key2; }
            set { _Key2 = value; }
        }
        public bool Key3
        {
            get { return _Key3; }
            set { _Key3 = value; }
        }
        public System.Windows.Forms.TreeView TreeView
        {
            get { return _TreeView; }
            set { _TreeView = value; }
        }
    }
}

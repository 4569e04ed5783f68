/*
 * Lets the user link cans to bases in a tree and edit each link's price, cost, priority, barcode
 * and default quantities. On load, one pair of group-by checkboxes is built for each configured
 * level. Process reads those checkboxes and rebuilds the tree through ManageTreeViewForm. In that
 * tree a leaf carries a CansAss in its Tag and shows its linked state as StateImageIndex 1 or 2.
 * Clicking a leaf loads its CansAss into the editing controls, and every change to those controls
 * writes back into the selected node's object; _doUpdateEvent stops the loading itself from
 * echoing back. Double-click toggles a leaf's link, and Save walks the tree saving each dirty
 * CansAss.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using HERO_Utilities;

namespace Formula
{
    public class frmCansAss : BaseFormGradient
    {
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// A leaf's text is looked up in cans and its parent's text in bases (see SetNodeTag and
        /// GetNodeTag). StateImageIndex 1 and 2 are the two states a leaf toggles between on
        /// double-click, and 2 is the state that enables the editing panel.
        /// </summary>
        private System.Windows.Forms.TreeView treeView1;
        private System.Windows.Forms.Panel pnlTop;
        private System.Windows.Forms.Panel pnlDown;
        private System.Windows.Forms.Button btnExit;
        private System.Windows.Forms.Button btnSave;
        /// <summary>
        /// Assigned as the tree's StateImageList on each Process run, so every StateImageIndex
        /// value indexes into this list.
        /// </summary>
        private System.Windows.Forms.ImageList imgList;
        private System.Windows.Forms.GroupBox grbCan;
        private System.Windows.Forms.Button btnProcess;
        private System.Windows.Forms.GroupBox grbGroupBy;
        /// <summary>
        /// Sits directly on the form rather than inside grbCan, which is why EnabledControls
        /// switches it on and off separately.
        /// </summary>
        private System.Windows.Forms.GroupBox grbqta;
        private HERO_UnitText.UnitRichTextBox txtqta1;
        private System.Windows.Forms.CheckBox chkall1;
        private System.Windows.Forms.RadioButton rdbl1;
        private System.Windows.Forms.RadioButton rdbw1;
        private System.Windows.Forms.TextBox txtBarCode;
        private HERO_UnitText.UnitRichTextBox utPriority;
        private System.Windows.Forms.Label lblBarCode;
        private System.Windows.Forms.GroupBox grbType;
        private System.Windows.Forms.RadioButton rdbprod;
        private System.Windows.Forms.RadioButton rdbqta;
        private System.Windows.Forms.Label lblPriority;
        private HERO_UnitText.UnitRichTextBox utCost;
        private System.Windows.Forms.Label lblprice;
        private HERO_UnitText.UnitRichTextBox utPrice;
        private System.Windows.Forms.Label lblcost;
        private System.Windows.Forms.GroupBox grbprod;
        private HERO_UnitText.UnitRichTextBox txtqta2;
        private System.Windows.Forms.CheckBox chkall2;
        private System.Windows.Forms.RadioButton rdbl2;
        private System.Windows.Forms.RadioButton rdbw2;
        /// <summary>
        /// Off while GetNodeTag fills the editing controls, so their change handlers do not call
        /// SetNodeTag and write half-loaded values back into the node's CansAss.
        /// </summary>
        private bool _doUpdateEvent = true;
    
        public frmCansAss()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Saves from each root node down; SaveCansAssNode catches its own errors per node, so one
        /// failing record does not stop its siblings from being saved.
        /// </summary>
        private void btnSave_Click(object sender, System.EventArgs e)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                for (int i = 0; i < treeView1.Nodes.Count; i++)
                {
                    SaveCansAssNode(treeView1.Nodes[i]);
                }
            }
            catch (System.Exception ee)
            {
                MessageBox.Show(ee.Message);
            }
            // Reached on both success and failure because the catch above does not rethrow.
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// The tree stays empty until Process runs; loading only prepares formats, button images
        /// and the group-by checkboxes.
        /// </summary>
        private void frmCansAss_Load(object sender, System.EventArgs e)
        {
            try
            {
                txtqta1.SetUnitFormat(new HERO_UnitText.Unit(0, "", "", 1000, 1, 6, false, true));
                txtqta2.SetUnitFormat(new HERO_UnitText.Unit(0, "", "", 1000, 1, 6, false, true));
                btnExit.Image = ImageClassList.myImagesList.Images[3];
                btnSave.Image = ImageClassList.myImagesList.Images[2];
                btnProcess.Image = ImageClassList.myImagesList.Images[15];
                // Nothing is selected yet, so the editing panel and grbqta start disabled.
                EnabledControls(grbCan, false);
                utPriority.SetUnitFormat(new HERO_UnitText.Unit(1, "", "", 1, 0, 0, false, true));
                SetFormControls();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void btnExit_Click(object sender, System.EventArgs e)
        {
            try
            {
                Close();
            }
            catch (System.Exception ee)
            {
                MessageBox.Show(ee.Message);
            }
        }

        /// <summary>
        /// l_return tells ManageNodeCheckBox whether to flip the state image, so declining the
        /// warning leaves the node in its old state with its CansAss not marked dirty.
        /// </summary>
        private void treeView1_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            try
            {
                bool l_return = true;
                if (e.Node.Tag != null)
                {
                    CansAss l_cansAss = (CansAss)e.Node.Tag;
                    l_cansAss.BeginEdit();
                    // State 1 means the user is linking this can. First it checks whether any
                    // sibling of the parent in state 0 already has a descendant in state 2.
                    if (e.Node.StateImageIndex == 1)
                    {
                        bool l_exist = false;
                        // Needs a leaf at least two levels deep; a null Parent or Parent.Parent
                        // throws here and the catch below shows the message.
                        for (int i = 0; i < e.Node.Parent.Parent.Nodes.Count; i++)
                        {
                            if (e.Node.Parent.Parent.Nodes[i].StateImageIndex == 0)
                            {
                                l_exist = ExistUnderAssociation(e.Node.Parent.Parent.Nodes[i], false);
                                if (l_exist) break;
                            }
                        }
                        if (l_exist)
                        {
                            string l_levelS1 = "";
                            string l_levelS2 = "";
                            // Picks the level names for the warning from the configured count.
                            // With nSF 3 (case 2), l_levelS1 is sf2 and l_levelS2 is sf1; a count
                            // outside cases 1 to 3 leaves both empty.
                            switch (globalVariables.GselectedDbStructure.config.nSF - 1)
                            {
                                case 1:
                                    l_levelS1 = globalVariables.GselectedDbStructure.config.sf1;
                                    break;
                                case 2:
                                    l_levelS2 = globalVariables.GselectedDbStructure.config.sf1;
                                    l_levelS1 = globalVariables.GselectedDbStructure.config.sf2;
                                    break;
                                case 3:
                                    l_levelS2 = globalVariables.GselectedDbStructure.config.sf2;
                                    l_levelS1 = globalVariables.GselectedDbStructure.config.sf3;
                                    break;
                            }
                            if (System.Windows.Forms.MessageBox.Show("There are some associations at level " + l_levelS1 + ", they " +
                                "may have more priority then " + l_levelS2 + ". Set this association?", "Warning", System.Windows.Forms.MessageBoxButtons.YesNo,
                                System.Windows.Forms.MessageBoxIcon.Exclamation) == System.Windows.Forms.DialogResult.Yes)
                            {
                                l_cansAss.isDirty = true;
                            }
                            else
                            {
                                // The image is not flipped, and isDirty keeps whatever value it
                                // had.
                                l_return = false;
                            }
                        }
                        else
                        {
                            l_cansAss.isDirty = true;
                        }
                    }
                    else
                    {
                        //indext = 2; image = green ok, not associate
                        l_cansAss.isDirty = true;

                        CansAssCollection l_cansAssColl = new CansAssCollection();
                        l_cansAssColl.path = l_cansAss.path;
                        l_cansAssColl.loadCansAss();
                        // Going from state 2 back to 1 calls delete() now, before any Save, then
                        // marks the object new with setNew(true) and leaves it dirty.
                        l_cansAss.delete();
                        l_cansAss.setNew(true);
                    }
                    e.Node.Tag = l_cansAss;
                }
                // Runs even when Tag is null, so a grouping node still disables the editing panel.
                ManageNodeCheckBox(e.Node, l_return);
            }
            catch (System.Exception ee)
            {
                MessageBox.Show(ee.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Clearing the tree drops every node together with any unsaved CansAss held in its Tag;
        /// the tree is then rebuilt from the current group-by choices.
        /// </summary>
        private void btnProcess_Click(object sender, System.EventArgs e)
        {
            try
            {
                EnabledControls(grbCan, false);
                Cursor.Current = Cursors.WaitCursor;
                btnSave.Enabled = false;
                treeView1.Nodes.Clear();
                treeView1.StateImageList = imgList;

                // Both lists follow grbGroupBy.Controls order, which is the order SetFormControls
                // added the pairs. Index 0 therefore belongs to level 1, index 1 to level 2, and
                // so on.
                List<bool> l_lstGroupBy = new List<bool>();
                foreach (Control c in grbGroupBy.Controls)
                {
                    if (c is CheckBox)
                    {
                        CheckBox l_chk = (CheckBox)c;
                        if (l_chk.Name.IndexOf("SF") >= 0)
                        {
                            l_lstGroupBy.Add(l_chk.Checked);
                        }
                    }
                }
                
                List<bool> l_lstGroupByCans = new List<bool>();
                foreach (Control c in grbGroupBy.Controls)
                {
                    if (c is CheckBox)
                    {
                        CheckBox l_chk = (CheckBox)c;
                        if (l_chk.Name.IndexOf("CA") >= 0)
                        {
                            l_lstGroupByCans.Add(l_chk.Checked);
                        }
                    }
                }

                //'*Insert types on treeView
                // The first levels are loaded once, on first use, and reused on later Process
                // runs.
                if (globalVariables.GselectedDbStructure.firstLevels.Count == 0) globalVariables.GselectedDbStructure.firstLevels.load();
                ManageTreeViewForm.ManageCansAss(treeView1, globalVariables.GselectedDbStructure.firstLevels, l_lstGroupBy,
                    l_lstGroupByCans, 0, null);
            }
            catch (System.Exception ee)
            {
                MessageBox.Show(ee.Message);
            }
            // Save is re-enabled even when building the tree failed, because the catch does not
            // rethrow.
            btnSave.Enabled = true;
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Adds each child of pTreeNode as a root node of treeView1; no image is set.
        /// </summary>
        private void SetTreeViewImages(TreeNode pTreeNode)
        {
            for (int i = 0; i < pTreeNode.Nodes.Count; i++)
            {
                treeView1.Nodes.Add(pTreeNode.Nodes[i]);
            }
        }

        /// <summary>
        /// A single click never changes the state image. It loads the leaf into the controls and
        /// enables editing for any leaf not in state 1.
        /// </summary>
        private void treeView1_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            try
            {
                ManageNodeCheckBox(e.Node, false);
            }
            catch (System.Exception ee)
            {
                MessageBox.Show(ee.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        #region Functions

        /// <summary>
        /// Searches depth-first for any descendant with StateImageIndex 2. pReturn carries the
        /// running result through the recursion and only turns from false to true, so one hit in
        /// any branch makes the answer true. A node in state 2 counts as a hit, but its own
        /// children are not searched, and a node with no children returns pReturn unchanged.
        /// </summary>
        private bool ExistUnderAssociation(TreeNode pNode, bool pReturn)
        {
            bool l_return = pReturn;
            try
            {
                for (int i = 0; i < pNode.Nodes.Count; i++)
                {
                    if (pNode.Nodes[i].StateImageIndex == 2)
                    {
                        l_return = true;
                    }
                    else
                    {
                        l_return = ExistUnderAssociation(pNode.Nodes[i], l_return);
                    }
                }
            }
            catch (System.Exception ee)
            {
                MessageBox.Show(ee.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return l_return;
        }

        /// <summary>
        /// A node holding a clean CansAss is neither saved nor descended into. Any node whose Tag
        /// is not a CansAss is searched through its children.
        /// </summary>
        private void SaveCansAssNode(TreeNode pTreeNode) 
        {
            try 
            {
                if (pTreeNode.Tag is CansAss)
                {
                    CansAss l_cansAss = (CansAss)pTreeNode.Tag;
                    if (l_cansAss.isDirty)
                    {
                        // The shared data-access object is pointed at this record's own path
                        // before each save.
                        globalVariables.GdataAccess.setDbPath(l_cansAss.path);
                        l_cansAss.save();
                        // Clearing the Tag means later clicks, edits and Saves on this node no
                        // longer touch the saved object.
                        pTreeNode.Tag = null;
                    }
                }
                else
                {
                    for (int i = 0; i < pTreeNode.Nodes.Count; i++)
                    {
                        SaveCansAssNode(pTreeNode.Nodes[i]);
                    }
                }
            }
            catch (System.Exception ee) 
            {
                MessageBox.Show(ee.Message);
            }
        }

        /// <summary>
        /// Only the direct children of pGroupBox are switched, so a nested box such as grbprod
        /// changes as a whole. grbqta is set as well because it is not inside grbCan.
        /// </summary>
        private void EnabledControls(System.Windows.Forms.GroupBox pGroupBox, bool pEnabled)
        {
            try
            {
                foreach (Control c in pGroupBox.Controls)
                {
                    c.Enabled = pEnabled;
                }
                grbqta.Enabled = pEnabled;
            }
            catch (System.Exception ee) 
            {
                System.Windows.Forms.MessageBox.Show(ee.Message);
            }
        }

        /// <summary>
        /// Adds one pair of checkboxes per grouping level, from 1 to nSF - 1, named ChkSF&lt;n&gt;
        /// and ChkCA&lt;n&gt;. Chk_CheckedChanged pairs the boxes by the digit, and Process sorts
        /// them by the SF or CA part. Only levels 1 to 3 get text and a position.
        /// </summary>
        private void SetFormControls()
        {
            try
            {
                int l_locationY = 35;
                for (int i = 1; i < globalVariables.GselectedDbStructure.config.nSF; i++)
                {
                    CheckBox l_chkSF = new CheckBox();
                    CheckBox l_chkCans = new CheckBox();
                    l_chkCans.Name = "ChkCA" + i;
                    l_chkSF.Name = "ChkSF" + i;
                    l_chkSF.ForeColor = System.Drawing.Color.DodgerBlue;
                    l_chkCans.ForeColor = System.Drawing.Color.DodgerBlue;
                    // Checked is set before the handler is attached, so building the boxes fires
                    // no CheckedChanged.
                    l_chkSF.Checked = true;
                    l_chkCans.Checked = true;
                    l_chkSF.Font = new Font(l_chkSF.Font.FontFamily, 9.75f, FontStyle.Bold);
                    l_chkCans.Font = new Font(l_chkSF.Font.FontFamily, 9.75f, FontStyle.Bold);
                    l_chkCans.AutoSize = true;
                    switch (i)
                    {
                        case 1:
                            l_chkSF.Text = globalVariables.GselectedDbStructure.config.sf1;
                            // Rows sit at y 15, 35 and 70 for levels 1, 2 and 3, with the SF box
                            // at x 8 and its CA box at x 130.
                            l_chkSF.Location = new Point(8, 15);
                            l_chkCans.Text = "Show " + globalVariables.GselectedDbStructure.config.sf1 + " Association";
                            l_chkCans.Location = new Point(130, 15);
                            break;
                        case 2:
                            l_chkSF.Text = globalVariables.GselectedDbStructure.config.sf2;
                            l_chkSF.Location = new Point(8, l_locationY);
                            l_chkCans.Text = "Show " + globalVariables.GselectedDbStructure.config.sf2 + " Association";
                            l_chkCans.Location = new Point(130, l_locationY);
                            break;
                        case 3:
                            l_chkSF.Text = globalVariables.GselectedDbStructure.config.sf3;
                            l_chkSF.Location = new Point(8, l_locationY * 2);
                            l_chkCans.Text = "Show " + globalVariables.GselectedDbStructure.config.sf3 + " Association";
                            l_chkCans.Location = new Point(130, l_locationY * 2);
                            break;
                    }
                    l_chkSF.CheckedChanged += new EventHandler(Chk_CheckedChanged);
                    l_chkCans.CheckedChanged += new EventHandler(Chk_CheckedChanged);
                    grbGroupBy.Controls.Add(l_chkSF);
                    grbGroupBy.Controls.Add(l_chkCans);
                }
            }
            catch (System.Exception ee)
            {
                MessageBox.Show(ee.Message);
            }
        }

        /// <summary>
        /// Keeps each Show-association box in step with its level box, and enables Process only
        /// while at least one CA box is checked. For example, with every SF box clear, checking
        /// ChkSF2 also checks ChkCA2; with ChkSF1 still checked, ChkCA2 is left alone. Unchecking
        /// any box unchecks the CA box with the same digit.
        /// </summary>
        private void Chk_CheckedChanged(object sender, System.EventArgs e)
        {
            try 
            {
                CheckBox l_chk = (CheckBox)sender;
                if (l_chk.Checked)
                {
                    bool l_setOtherChk = true;
                    // The CheckBox cast in each foreach holds only because grbGroupBy contains
                    // nothing but the boxes SetFormControls added.
                    foreach (CheckBox c in this.grbGroupBy.Controls)
                    {
                        if (c.Name.IndexOf("SF") >= 0 && c.Name != l_chk.Name && c.Checked)
                        {
                            l_setOtherChk = false;
                        }
                    }
                    if (l_setOtherChk)
                    {
                        // Substring(5, 1) takes the digit after the five-character prefix, e.g.
                        // "1" from ChkSF1 or ChkCA1.
                        CheckBox l_chkCans = GetGroupByCheckBox(l_chk.Name.Substring(5, 1), "CA");
                        // This re-enters the handler for the CA box, and that call stops at once
                        // because the SF box with the same digit is already checked.
                        l_chkCans.Checked = true;
                    }
                }
                else
                {
                    CheckBox l_chkCans = GetGroupByCheckBox(l_chk.Name.Substring(5, 1), "CA");
                    l_chkCans.Checked = false;
                }
                btnProcess.Enabled = false;
                foreach (CheckBox c in grbGroupBy.Controls)
                {
                    if (c.Checked && c.Name.IndexOf("CA") >= 0)
                    {
                        btnProcess.Enabled = true;
                    }
                }
            }
            catch (System.Exception ee) 
            {
                System.Windows.Forms.MessageBox.Show(ee.Message);
            }
        }

        /// <summary>
        /// Returns the first box whose name contains both the digit and the type, or null when none
        /// matches. Callers set Checked on the result directly, so a null ends up in their catch.
        /// </summary>
        private CheckBox GetGroupByCheckBox(string pIndex, string pType) 
        {
            foreach (CheckBox c in this.grbGroupBy.Controls)
            {
                if (c.Name.IndexOf(pIndex) >= 0 && c.Name.IndexOf(pType) >= 0)
                {
                    return (c);
                }
            }
            return null;
        }

        /// <summary>
        /// For a leaf, pSetImage true flips state 1 to 2 and enables editing, and flips any other
        /// state to 1 and disables editing. pSetImage false leaves the image alone and enables
        /// editing only when the leaf is not in state 1. Both paths then load the leaf into the
        /// controls, and any node with children just disables editing.
        /// </summary>
        private void ManageNodeCheckBox(TreeNode pTreeNode, bool pSetImage)
        {
            try
            {
                if (pTreeNode != null)
                {
                    if (pTreeNode.Nodes.Count == 0)
                    {
                        if (pTreeNode.StateImageIndex == 1)
                        {
                            if (pSetImage)
                            {
                                pTreeNode.StateImageIndex = 2;
                                EnabledControls(grbCan, true);
                            }
                            else
                            {
                                EnabledControls(grbCan, false);
                            }
                            GetNodeTag(pTreeNode);
                        }
                        else
                        {
                            if (pSetImage)
                            {
                                pTreeNode.StateImageIndex = 1;
                                EnabledControls(grbCan, false);
                            }
                            else
                            {
                                EnabledControls(grbCan, true);
                            }

                            GetNodeTag(pTreeNode);
                        }
                    }
                    else
                    {
                        EnabledControls(grbCan, false);
                    }
                }
            }
            catch (System.Exception ee)
            {
                throw (ee);
            }
        }

        /// <summary>
        /// Copies every editing control into the CansAss on pTreeNode and refreshes canID and
        /// baseID from the leaf's text and its parent's text. Each change handler calls it with the
        /// tree's selected node.
        /// </summary>
        private void SetNodeTag(TreeNode pTreeNode)
        {
            try
            {
                if (pTreeNode != null)
                {
                    // A node without a CansAss, such as a grouping node or one whose Tag Save
                    // cleared, throws here. The empty catch below ignores the error, so nothing is
                    // written.
                    CansAss l_cansAss = (CansAss)pTreeNode.Tag;
                    l_cansAss.BeginEdit();
                    int l_canIndex = globalVariables.GselectedDbStructure.cans.search(pTreeNode.Text);
                    l_cansAss.canID = globalVariables.GselectedDbStructure.cans[l_canIndex].ID;
                    int l_baseIndex = globalVariables.GselectedDbStructure.bases.search(pTreeNode.Parent.Text);
                    l_cansAss.baseID = globalVariables.GselectedDbStructure.bases[l_baseIndex].ID;
                    l_cansAss.price = (float)utPrice.Number;
                    l_cansAss.cost = (float)utCost.Number;
                    // Selection priority is stored in flags, truncated to a whole number by the
                    // cast.
                    l_cansAss.flags = (long)utPriority.Number;
                    l_cansAss.barcode = txtBarCode.Text;
                    // Only one quantity survives. With Base Quantity chosen, bfQuantity takes
                    // txtqta1 and fpQuantity is zeroed; otherwise it is the reverse.
                    if (rdbqta.Checked)
                    {
                        l_cansAss.bfQuantity = (float)txtqta1.Number;
                        l_cansAss.fpQuantity = 0;
                    }
                    else
                    {
                        l_cansAss.fpQuantity = (float)txtqta2.Number;
                        l_cansAss.bfQuantity = 0;
                    }
                    l_cansAss.bfByWeight = rdbw1.Checked;
                    l_cansAss.fpByWeight = rdbw2.Checked;
                    l_cansAss.bfAll = chkall1.Checked;
                    l_cansAss.fpAll = chkall2.Checked;
                    pTreeNode.Tag = l_cansAss;
                }
            }
            catch 
            {
                //Capturamos el error pero no hacemos nada
            }

        }

        /// <summary>
        /// Nodes with a null Tag are skipped, which leaves the controls showing the previous node's
        /// values.
        /// </summary>
        private void GetNodeTag(TreeNode pTreeNode)
        {
            try
            {
                if (pTreeNode.Tag != null)
                {
                    _doUpdateEvent = false;
                    CansAss l_cansAss = (CansAss)pTreeNode.Tag;
                    // Unsaved edits are kept; only a clean link is read again from the database.
                    if (!l_cansAss.isDirty)
                        l_cansAss.load(l_cansAss.canID, l_cansAss.baseID);
                    int l_canIndex = globalVariables.GselectedDbStructure.cans.search(pTreeNode.Text);
                    // The ids are overwritten from the tree text after the load, so the object
                    // follows the node's can name and its parent's base name.
                    l_cansAss.canID = globalVariables.GselectedDbStructure.cans[l_canIndex].ID;
                    int l_baseIndex = globalVariables.GselectedDbStructure.bases.search(pTreeNode.Parent.Text);
                    l_cansAss.baseID = globalVariables.GselectedDbStructure.bases[l_baseIndex].ID;
                    utPrice.Number = l_cansAss.price;
                    utCost.Number = l_cansAss.cost;
                    utPriority.Number = l_cansAss.flags;
                    txtBarCode.Text = l_cansAss.barcode;
                    // Base Quantity is chosen only when bfQuantity is positive and fpQuantity is
                    // zero; every other case, including both zero, shows Finished Product. For
                    // example, saving Base Quantity with txtqta1 at 0 stores 0 and 0, which
                    // reloads as Finished Product.
                    if (l_cansAss.bfQuantity > 0 && l_cansAss.fpQuantity == 0)
                    {
                        rdbqta.Checked = true;
                        rdbprod.Checked = false;
                    }
                    else
                    {
                        rdbprod.Checked = true;
                        rdbqta.Checked = false;
                    }
                    txtqta1.Number = l_cansAss.bfQuantity;
                    txtqta2.Number = l_cansAss.fpQuantity;
                    rdbw1.Checked = l_cansAss.bfByWeight;
                    rdbw2.Checked = l_cansAss.fpByWeight;
                    chkall1.Checked = l_cansAss.bfAll;
                    chkall2.Checked = l_cansAss.fpAll;
                    _doUpdateEvent = true;
                    pTreeNode.Tag = l_cansAss;
                }
            }
            catch
            {
                //Capturamos el error pero no hacemos nada
            }
        }

        /// <summary>
        /// This and the handlers below all push the whole control set back into the selected node
        /// through SetNodeTag, and only when _doUpdateEvent is on.
        /// </summary>
        private void utPrice_TextChanged(object sender, EventArgs e)
        {
            if (_doUpdateEvent)
            {
                SetNodeTag(treeView1.SelectedNode);
            }
        }

        private void utCost_TextChanged(object sender, EventArgs e)
        {
            if (_doUpdateEvent)
            {
                SetNodeTag(treeView1.SelectedNode);
            }

        }

        private void utPriority_TextChanged(object sender, EventArgs e)
        {
            if (_doUpdateEvent)
            {
                SetNodeTag(treeView1.SelectedNode);
            }
        }

        private void txtBarCode_TextChanged(object sender, EventArgs e)
        {
            if (_doUpdateEvent)
            {
                SetNodeTag(treeView1.SelectedNode);
            }
        }

        /// <summary>
        /// Shared by chkall1 and chkall2.
        /// </summary>
        private void chkall1_CheckedChanged(object sender, EventArgs e)
        {
            if (_doUpdateEvent)
            {
                SetNodeTag(treeView1.SelectedNode);
            }

        }

        /// <summary>
        /// txtqta1 is also wired to txtqta1_NumberChanged, so one edit may call SetNodeTag twice
        /// with the same result.
        /// </summary>
        private void txtqta1_TextChanged(object sender, EventArgs e)
        {
            if (_doUpdateEvent)
            {
                SetNodeTag(treeView1.SelectedNode);
            }

        }

        /// <summary>
        /// Shared by rdbl1 and rdbl2. The Lt choice is not stored itself, because SetNodeTag reads
        /// only the Kg buttons.
        /// </summary>
        private void rdbl1_CheckedChanged(object sender, EventArgs e)
        {
            if (_doUpdateEvent)
            {
                SetNodeTag(treeView1.SelectedNode);
            }
        }

        /// <summary>
        /// Shared by rdbw1 and rdbw2.
        /// </summary>
        private void rdbw1_CheckedChanged(object sender, EventArgs e)
        {
            if (_doUpdateEvent)
            {
                SetNodeTag(treeView1.SelectedNode);
            }
        }

        private void rdbqta_CheckedChanged(object sender, EventArgs e)
        {
            try 
            {
                // These two handlers toggle which quantity group is visible, and like the others
                // they write the controls back only outside GetNodeTag.
                grbprod.Visible = !rdbqta.Checked;
                if (_doUpdateEvent)
                {
                    SetNodeTag(treeView1.SelectedNode);
                }
            }
            catch (System.Exception ee) 
            {
                throw (ee);
            }
        }

        private void rdbprod_CheckedChanged(object sender, EventArgs e)
        {
            try 
            {
                // Switching type unchecks one radio and checks the other, so both handlers run.
                // grbprod starts hidden because Base Quantity is checked at design time.
                grbqta.Visible = !rdbprod.Checked;
                if (_doUpdateEvent)
                {
                    SetNodeTag(treeView1.SelectedNode);
                }
            }
            catch (System.Exception ee) 
            {
                throw (ee);
            }

        }

        private void txtqta1_NumberChanged(object sender, EventArgs e)
        {
            if (_doUpdateEvent)
            {
                SetNodeTag(treeView1.SelectedNode);
            }
        }

        /// <summary>
        /// Shares the same write-back path as txtqta1, since SetNodeTag reads both quantity boxes
        /// every time.
        /// </summary>
        private void txtqta2_NumberChanged(object sender, EventArgs e)
        {
            if (_doUpdateEvent)
            {
                SetNodeTag(treeView1.SelectedNode);
            }
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Only the components container, which holds imgList, is disposed here; the form's
            // controls are released by base.Dispose.
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmCansAss));
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.pnlTop = new System.Windows.Forms.Panel();
            this.grbGroupBy = new System.Windows.Forms.GroupBox();
            this.btnProcess = new System.Windows.Forms.Button();
            this.pnlDown = new System.Windows.Forms.Panel();
            this.btnExit = new System.Windows.Forms.Button();
            this.btnSave = new System.Windows.Forms.Button();
            this.imgList = new System.Windows.Forms.ImageList(this.components);
            this.grbCan = new System.Windows.Forms.GroupBox();
            this.grbprod = new System.Windows.Forms.GroupBox();
            this.txtqta2 = new HERO_UnitText.UnitRichTextBox();
            this.chkall2 = new System.Windows.Forms.CheckBox();
            this.rdbl2 = new System.Windows.Forms.RadioButton();
            this.rdbw2 = new System.Windows.Forms.RadioButton();
            this.txtBarCode = new System.Windows.Forms.TextBox();
            this.utPriority = new HERO_UnitText.UnitRichTextBox();
            this.lblBarCode = new System.Windows.Forms.Label();
            this.grbType = new System.Windows.Forms.GroupBox();
            this.rdbprod = new System.Windows.Forms.RadioButton();
            this.rdbqta = new System.Windows.Forms.RadioButton();
            this.lblPriority = new System.Windows.Forms.Label();
            this.utCost = new HERO_UnitText.UnitRichTextBox();
            this.lblprice = new System.Windows.Forms.Label();
            this.utPrice = new HERO_UnitText.UnitRichTextBox();
            this.lblcost = new System.Windows.Forms.Label();
            this.grbqta = new System.Windows.Forms.GroupBox();
            this.txtqta1 = new HERO_UnitText.UnitRichTextBox();
            this.chkall1 = new System.Windows.Forms.CheckBox();
            this.rdbl1 = new System.Windows.Forms.RadioButton();
            this.rdbw1 = new System.Windows.Forms.RadioButton();
            this.pnlTop.SuspendLayout();
            this.pnlDown.SuspendLayout();
            this.grbCan.SuspendLayout();
            this.grbprod.SuspendLayout();
            this.grbType.SuspendLayout();
            this.grbqta.SuspendLayout();
            this.SuspendLayout();
            // 
            // treeView1
            // 
            this.treeView1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.treeView1.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.treeView1.HideSelection = false;
            this.treeView1.Location = new System.Drawing.Point(1, 91);
            this.treeView1.Name = "treeView1";
            this.treeView1.Size = new System.Drawing.Size(313, 364);
            this.treeView1.TabIndex = 0;
            this.treeView1.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeView1_NodeMouseDoubleClick);
            this.treeView1.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeView1_NodeMouseClick);
            // 
            // pnlTop
            // 
            this.pnlTop.BackColor = System.Drawing.Color.Transparent;
            this.pnlTop.Controls.Add(this.grbGroupBy);
            this.pnlTop.Controls.Add(this.btnProcess);
            this.pnlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTop.Location = new System.Drawing.Point(0, 0);
            this.pnlTop.Name = "pnlTop";
            this.pnlTop.Size = new System.Drawing.Size(698, 85);
            this.pnlTop.TabIndex = 1;
            // 
            // grbGroupBy
            // 
            this.grbGroupBy.Location = new System.Drawing.Point(3, 0);
            this.grbGroupBy.Name = "grbGroupBy";
            this.grbGroupBy.Size = new System.Drawing.Size(348, 82);
            this.grbGroupBy.TabIndex = 17;
            this.grbGroupBy.TabStop = false;
            this.grbGroupBy.Text = "Group by";
            // 
            // btnProcess
            // 
            this.btnProcess.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.btnProcess.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnProcess.ForeColor = System.Drawing.Color.DarkOrange;
            this.btnProcess.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            this.btnProcess.Location = new System.Drawing.Point(357, 10);
            this.btnProcess.Name = "btnProcess";
            this.btnProcess.Size = new System.Drawing.Size(338, 64);
            this.btnProcess.TabIndex = 16;
            this.btnProcess.Text = "Process";
            this.btnProcess.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.btnProcess.UseVisualStyleBackColor = true;
            this.btnProcess.Click += new System.EventHandler(this.btnProcess_Click);
            // 
            // pnlDown
            // 
            this.pnlDown.BackColor = System.Drawing.Color.Transparent;
            this.pnlDown.Controls.Add(this.btnExit);
            this.pnlDown.Controls.Add(this.btnSave);
            this.pnlDown.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlDown.Location = new System.Drawing.Point(0, 457);
            this.pnlDown.Name = "pnlDown";
            this.pnlDown.Size = new System.Drawing.Size(698, 78);
            this.pnlDown.TabIndex = 2;
            // 
            // btnExit
            // 
            this.btnExit.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.btnExit.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnExit.ForeColor = System.Drawing.Color.DarkOrange;
            this.btnExit.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            this.btnExit.Location = new System.Drawing.Point(553, 12);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new System.Drawing.Size(145, 64);
            this.btnExit.TabIndex = 16;
            this.btnExit.Text = "Exit";
            this.btnExit.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.btnExit.UseVisualStyleBackColor = true;
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // btnSave
            // 
            this.btnSave.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.btnSave.Enabled = false;
            this.btnSave.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnSave.ForeColor = System.Drawing.Color.DarkOrange;
            this.btnSave.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            this.btnSave.Location = new System.Drawing.Point(405, 12);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(145, 64);
            this.btnSave.TabIndex = 15;
            this.btnSave.Text = "Save";
            this.btnSave.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // imgList
            // 
            this.imgList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgList.ImageStream")));
            this.imgList.TransparentColor = System.Drawing.Color.Transparent;
            this.imgList.Images.SetKeyName(0, "Align-Full-2.ico");
            this.imgList.Images.SetKeyName(1, "point_cyan.ico");
            this.imgList.Images.SetKeyName(2, "ok2.ico");
            this.imgList.Images.SetKeyName(3, "Latta (4e piccola).ico");
            // 
            // grbCan
            // 
            this.grbCan.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grbCan.BackColor = System.Drawing.Color.Transparent;
            this.grbCan.Controls.Add(this.grbprod);
            this.grbCan.Controls.Add(this.txtBarCode);
            this.grbCan.Controls.Add(this.utPriority);
            this.grbCan.Controls.Add(this.lblBarCode);
            this.grbCan.Controls.Add(this.grbType);
            this.grbCan.Controls.Add(this.lblPriority);
            this.grbCan.Controls.Add(this.utCost);
            this.grbCan.Controls.Add(this.lblprice);
            this.grbCan.Controls.Add(this.utPrice);
            this.grbCan.Controls.Add(this.lblcost);
            this.grbCan.Location = new System.Drawing.Point(318, 88);
            this.grbCan.Name = "grbCan";
            this.grbCan.Size = new System.Drawing.Size(377, 368);
            this.grbCan.TabIndex = 3;
            this.grbCan.TabStop = false;
            this.grbCan.Text = "Mange Can";
            // 
            // grbprod
            // 
            this.grbprod.BackColor = System.Drawing.Color.Transparent;
            this.grbprod.Controls.Add(this.txtqta2);
            this.grbprod.Controls.Add(this.chkall2);
            this.grbprod.Controls.Add(this.rdbl2);
            this.grbprod.Controls.Add(this.rdbw2);
            this.grbprod.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.grbprod.ForeColor = System.Drawing.Color.DodgerBlue;
            this.grbprod.Location = new System.Drawing.Point(170, 239);
            this.grbprod.Name = "grbprod";
            this.grbprod.Size = new System.Drawing.Size(198, 107);
            this.grbprod.TabIndex = 120;
            this.grbprod.TabStop = false;
            this.grbprod.Text = "Default Finished Product";
            this.grbprod.Visible = false;
            // 
            // txtqta2
            // 
            this.txtqta2.Aligment = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtqta2.FixedHeight = false;
            this.txtqta2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtqta2.ForeColor = System.Drawing.Color.DodgerBlue;
            this.txtqta2.LimitType = HERO_UnitText.E_UnitLimitType.NumbersAndSymbols;
            this.txtqta2.Location = new System.Drawing.Point(6, 23);
            this.txtqta2.MaxLimit = 0;
            this.txtqta2.MaxLimitEnable = false;
            this.txtqta2.MaxLimitIncluded = true;
            this.txtqta2.MinLimit = 0;
            this.txtqta2.MinLimitEnable = false;
            this.txtqta2.MinLimitIncluded = true;
            this.txtqta2.Multiline = false;
            this.txtqta2.Name = "txtqta2";
            this.txtqta2.Number = 0;
            this.txtqta2.NumberG = 0;
            this.txtqta2.NumberMl = 0;
            this.txtqta2.NumbersFont = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtqta2.NumbersForeColor = System.Drawing.Color.DodgerBlue;
            this.txtqta2.Size = new System.Drawing.Size(137, 21);
            this.txtqta2.SW = 1;
            this.txtqta2.SymbolsFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtqta2.SymbolsForeColor = System.Drawing.Color.DodgerBlue;
            this.txtqta2.TabIndex = 103;
            this.txtqta2.Text = "0,0";
            this.txtqta2.NumberChanged += new System.EventHandler(this.txtqta2_NumberChanged);
            // 
            // chkall2
            // 
            this.chkall2.AutoSize = true;
            this.chkall2.Location = new System.Drawing.Point(7, 81);
            this.chkall2.Name = "chkall2";
            this.chkall2.Size = new System.Drawing.Size(129, 17);
            this.chkall2.TabIndex = 35;
            this.chkall2.Text = "Display as Default";
            this.chkall2.UseVisualStyleBackColor = true;
            this.chkall2.CheckedChanged += new System.EventHandler(this.chkall1_CheckedChanged);
            // 
            // rdbl2
            // 
            this.rdbl2.AutoSize = true;
            this.rdbl2.Checked = true;
            this.rdbl2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rdbl2.ForeColor = System.Drawing.Color.DodgerBlue;
            this.rdbl2.Location = new System.Drawing.Point(155, 24);
            this.rdbl2.Name = "rdbl2";
            this.rdbl2.Size = new System.Drawing.Size(34, 17);
            this.rdbl2.TabIndex = 16;
            this.rdbl2.TabStop = true;
            this.rdbl2.Text = "Lt";
            this.rdbl2.UseVisualStyleBackColor = true;
            this.rdbl2.CheckedChanged += new System.EventHandler(this.rdbl1_CheckedChanged);
            // 
            // rdbw2
            // 
            this.rdbw2.AutoSize = true;
            this.rdbw2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rdbw2.ForeColor = System.Drawing.Color.DodgerBlue;
            this.rdbw2.Location = new System.Drawing.Point(155, 47);
            this.rdbw2.Name = "rdbw2";
            this.rdbw2.Size = new System.Drawing.Size(38, 17);
            this.rdbw2.TabIndex = 17;
            this.rdbw2.Text = "Kg";
            this.rdbw2.UseVisualStyleBackColor = true;
            this.rdbw2.CheckedChanged += new System.EventHandler(this.rdbw1_CheckedChanged);
            // 
            // txtBarCode
            // 
            this.txtBarCode.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtBarCode.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtBarCode.ForeColor = System.Drawing.Color.DodgerBlue;
            this.txtBarCode.Location = new System.Drawing.Point(13, 188);
            this.txtBarCode.Name = "txtBarCode";
            this.txtBarCode.Size = new System.Drawing.Size(354, 22);
            this.txtBarCode.TabIndex = 119;
            this.txtBarCode.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtBarCode.TextChanged += new System.EventHandler(this.txtBarCode_TextChanged);
            // 
            // utPriority
            // 
            this.utPriority.Aligment = System.Windows.Forms.HorizontalAlignment.Center;
            this.utPriority.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.utPriority.FixedHeight = false;
            this.utPriority.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.utPriority.ForeColor = System.Drawing.Color.DodgerBlue;
            this.utPriority.LimitType = HERO_UnitText.E_UnitLimitType.NumbersOnly;
            this.utPriority.Location = new System.Drawing.Point(13, 140);
            this.utPriority.MaxLimit = 0;
            this.utPriority.MaxLimitEnable = false;
            this.utPriority.MaxLimitIncluded = true;
            this.utPriority.MinLimit = 0;
            this.utPriority.MinLimitEnable = true;
            this.utPriority.MinLimitIncluded = true;
            this.utPriority.Multiline = false;
            this.utPriority.Name = "utPriority";
            this.utPriority.Number = 0;
            this.utPriority.NumberG = 0;
            this.utPriority.NumberMl = 0;
            this.utPriority.NumbersFont = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.utPriority.NumbersForeColor = System.Drawing.Color.DodgerBlue;
            this.utPriority.Size = new System.Drawing.Size(354, 21);
            this.utPriority.SW = 1;
            this.utPriority.SymbolsFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.utPriority.SymbolsForeColor = System.Drawing.Color.DodgerBlue;
            this.utPriority.TabIndex = 117;
            this.utPriority.Text = "0,0";
            this.utPriority.TextChanged += new System.EventHandler(this.utPriority_TextChanged);
            // 
            // lblBarCode
            // 
            this.lblBarCode.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblBarCode.BackColor = System.Drawing.Color.Transparent;
            this.lblBarCode.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblBarCode.ForeColor = System.Drawing.Color.DodgerBlue;
            this.lblBarCode.Location = new System.Drawing.Point(13, 167);
            this.lblBarCode.Name = "lblBarCode";
            this.lblBarCode.Size = new System.Drawing.Size(354, 21);
            this.lblBarCode.TabIndex = 118;
            this.lblBarCode.Text = "Bar code";
            this.lblBarCode.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // grbType
            // 
            this.grbType.BackColor = System.Drawing.Color.Transparent;
            this.grbType.Controls.Add(this.rdbprod);
            this.grbType.Controls.Add(this.rdbqta);
            this.grbType.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.grbType.ForeColor = System.Drawing.Color.DodgerBlue;
            this.grbType.Location = new System.Drawing.Point(16, 256);
            this.grbType.Name = "grbType";
            this.grbType.Size = new System.Drawing.Size(125, 68);
            this.grbType.TabIndex = 112;
            this.grbType.TabStop = false;
            this.grbType.Text = "Type";
            // 
            // rdbprod
            // 
            this.rdbprod.AutoSize = true;
            this.rdbprod.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rdbprod.ForeColor = System.Drawing.Color.DodgerBlue;
            this.rdbprod.Location = new System.Drawing.Point(6, 45);
            this.rdbprod.Name = "rdbprod";
            this.rdbprod.Size = new System.Drawing.Size(104, 17);
            this.rdbprod.TabIndex = 18;
            this.rdbprod.Text = "Finished Product";
            this.rdbprod.UseVisualStyleBackColor = true;
            this.rdbprod.CheckedChanged += new System.EventHandler(this.rdbprod_CheckedChanged);
            // 
            // rdbqta
            // 
            this.rdbqta.AutoSize = true;
            this.rdbqta.Checked = true;
            this.rdbqta.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rdbqta.ForeColor = System.Drawing.Color.DodgerBlue;
            this.rdbqta.Location = new System.Drawing.Point(6, 16);
            this.rdbqta.Name = "rdbqta";
            this.rdbqta.Size = new System.Drawing.Size(91, 17);
            this.rdbqta.TabIndex = 16;
            this.rdbqta.TabStop = true;
            this.rdbqta.Text = "Base Quantity";
            this.rdbqta.UseVisualStyleBackColor = true;
            this.rdbqta.CheckedChanged += new System.EventHandler(this.rdbqta_CheckedChanged);
            // 
            // lblPriority
            // 
            this.lblPriority.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblPriority.BackColor = System.Drawing.Color.Transparent;
            this.lblPriority.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPriority.ForeColor = System.Drawing.Color.DodgerBlue;
            this.lblPriority.Location = new System.Drawing.Point(13, 120);
            this.lblPriority.Name = "lblPriority";
            this.lblPriority.Size = new System.Drawing.Size(354, 21);
            this.lblPriority.TabIndex = 116;
            this.lblPriority.Text = "Selection Priority";
            this.lblPriority.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // utCost
            // 
            this.utCost.Aligment = System.Windows.Forms.HorizontalAlignment.Center;
            this.utCost.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.utCost.FixedHeight = false;
            this.utCost.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.utCost.ForeColor = System.Drawing.Color.DodgerBlue;
            this.utCost.LimitType = HERO_UnitText.E_UnitLimitType.NumbersAndSymbols;
            this.utCost.Location = new System.Drawing.Point(13, 93);
            this.utCost.MaxLimit = 0;
            this.utCost.MaxLimitEnable = false;
            this.utCost.MaxLimitIncluded = true;
            this.utCost.MinLimit = 0;
            this.utCost.MinLimitEnable = false;
            this.utCost.MinLimitIncluded = true;
            this.utCost.Multiline = false;
            this.utCost.Name = "utCost";
            this.utCost.Number = 0;
            this.utCost.NumberG = 0;
            this.utCost.NumberMl = 0;
            this.utCost.NumbersFont = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.utCost.NumbersForeColor = System.Drawing.Color.DodgerBlue;
            this.utCost.Size = new System.Drawing.Size(354, 21);
            this.utCost.SW = 1;
            this.utCost.SymbolsFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.utCost.SymbolsForeColor = System.Drawing.Color.DodgerBlue;
            this.utCost.TabIndex = 115;
            this.utCost.Text = "0,0";
            this.utCost.TextChanged += new System.EventHandler(this.utCost_TextChanged);
            // 
            // lblprice
            // 
            this.lblprice.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblprice.BackColor = System.Drawing.Color.Transparent;
            this.lblprice.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblprice.ForeColor = System.Drawing.Color.DodgerBlue;
            this.lblprice.Location = new System.Drawing.Point(13, 23);
            this.lblprice.Name = "lblprice";
            this.lblprice.Size = new System.Drawing.Size(354, 21);
            this.lblprice.TabIndex = 110;
            this.lblprice.Text = "Price";
            this.lblprice.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // utPrice
            // 
            this.utPrice.Aligment = System.Windows.Forms.HorizontalAlignment.Center;
            this.utPrice.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.utPrice.FixedHeight = false;
            this.utPrice.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.utPrice.ForeColor = System.Drawing.Color.DodgerBlue;
            this.utPrice.LimitType = HERO_UnitText.E_UnitLimitType.NumbersAndSymbols;
            this.utPrice.Location = new System.Drawing.Point(13, 46);
            this.utPrice.MaxLimit = 0;
            this.utPrice.MaxLimitEnable = false;
            this.utPrice.MaxLimitIncluded = true;
            this.utPrice.MinLimit = 0;
            this.utPrice.MinLimitEnable = false;
            this.utPrice.MinLimitIncluded = true;
            this.utPrice.Multiline = false;
            this.utPrice.Name = "utPrice";
            this.utPrice.Number = 0;
            this.utPrice.NumberG = 0;
            this.utPrice.NumberMl = 0;
            this.utPrice.NumbersFont = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.utPrice.NumbersForeColor = System.Drawing.Color.DodgerBlue;
            this.utPrice.Size = new System.Drawing.Size(354, 21);
            this.utPrice.SW = 1;
            this.utPrice.SymbolsFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.utPrice.SymbolsForeColor = System.Drawing.Color.DodgerBlue;
            this.utPrice.TabIndex = 114;
            this.utPrice.Text = "0,0";
            this.utPrice.TextChanged += new System.EventHandler(this.utPrice_TextChanged);
            // 
            // lblcost
            // 
            this.lblcost.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblcost.BackColor = System.Drawing.Color.Transparent;
            this.lblcost.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblcost.ForeColor = System.Drawing.Color.DodgerBlue;
            this.lblcost.Location = new System.Drawing.Point(13, 74);
            this.lblcost.Name = "lblcost";
            this.lblcost.Size = new System.Drawing.Size(354, 21);
            this.lblcost.TabIndex = 111;
            this.lblcost.Text = "Cost";
            this.lblcost.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // grbqta
            // 
            this.grbqta.BackColor = System.Drawing.Color.Transparent;
            this.grbqta.Controls.Add(this.txtqta1);
            this.grbqta.Controls.Add(this.chkall1);
            this.grbqta.Controls.Add(this.rdbl1);
            this.grbqta.Controls.Add(this.rdbw1);
            this.grbqta.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.grbqta.ForeColor = System.Drawing.Color.DodgerBlue;
            this.grbqta.Location = new System.Drawing.Point(488, 327);
            this.grbqta.Name = "grbqta";
            this.grbqta.Size = new System.Drawing.Size(197, 107);
            this.grbqta.TabIndex = 113;
            this.grbqta.TabStop = false;
            this.grbqta.Text = "Default Base Quantity";
            // 
            // txtqta1
            // 
            this.txtqta1.Aligment = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtqta1.FixedHeight = false;
            this.txtqta1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtqta1.ForeColor = System.Drawing.Color.DodgerBlue;
            this.txtqta1.LimitType = HERO_UnitText.E_UnitLimitType.NumbersAndSymbols;
            this.txtqta1.Location = new System.Drawing.Point(6, 23);
            this.txtqta1.MaxLimit = 0;
            this.txtqta1.MaxLimitEnable = false;
            this.txtqta1.MaxLimitIncluded = true;
            this.txtqta1.MinLimit = 0;
            this.txtqta1.MinLimitEnable = false;
            this.txtqta1.MinLimitIncluded = true;
            this.txtqta1.Multiline = false;
            this.txtqta1.Name = "txtqta1";
            this.txtqta1.Number = 0;
            this.txtqta1.NumberG = 0;
            this.txtqta1.NumberMl = 0;
            this.txtqta1.NumbersFont = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtqta1.NumbersForeColor = System.Drawing.Color.DodgerBlue;
            this.txtqta1.Size = new System.Drawing.Size(137, 21);
            this.txtqta1.SW = 1;
            this.txtqta1.SymbolsFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtqta1.SymbolsForeColor = System.Drawing.Color.DodgerBlue;
            this.txtqta1.TabIndex = 102;
            this.txtqta1.Text = "0,0";
            this.txtqta1.NumberChanged += new System.EventHandler(this.txtqta1_NumberChanged);
            this.txtqta1.TextChanged += new System.EventHandler(this.txtqta1_TextChanged);
            // 
            // chkall1
            // 
            this.chkall1.AutoSize = true;
            this.chkall1.Location = new System.Drawing.Point(7, 81);
            this.chkall1.Name = "chkall1";
            this.chkall1.Size = new System.Drawing.Size(129, 17);
            this.chkall1.TabIndex = 35;
            this.chkall1.Text = "Display as Default";
            this.chkall1.UseVisualStyleBackColor = true;
            this.chkall1.CheckedChanged += new System.EventHandler(this.chkall1_CheckedChanged);
            // 
            // rdbl1
            // 
            this.rdbl1.AutoSize = true;
            this.rdbl1.Checked = true;
            this.rdbl1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rdbl1.ForeColor = System.Drawing.Color.DodgerBlue;
            this.rdbl1.Location = new System.Drawing.Point(155, 23);
            this.rdbl1.Name = "rdbl1";
            this.rdbl1.Size = new System.Drawing.Size(34, 17);
            this.rdbl1.TabIndex = 16;
            this.rdbl1.TabStop = true;
            this.rdbl1.Text = "Lt";
            this.rdbl1.UseVisualStyleBackColor = true;
            this.rdbl1.CheckedChanged += new System.EventHandler(this.rdbl1_CheckedChanged);
            // 
            // rdbw1
            // 
            this.rdbw1.AutoSize = true;
            this.rdbw1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rdbw1.ForeColor = System.Drawing.Color.DodgerBlue;
            this.rdbw1.Location = new System.Drawing.Point(155, 46);
            this.rdbw1.Name = "rdbw1";
            this.rdbw1.Size = new System.Drawing.Size(38, 17);
            this.rdbw1.TabIndex = 17;
            this.rdbw1.Text = "Kg";
            this.rdbw1.UseVisualStyleBackColor = true;
            this.rdbw1.CheckedChanged += new System.EventHandler(this.rdbw1_CheckedChanged);
            // 
            // frmCansAss
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(698, 535);
            this.Controls.Add(this.grbqta);
            this.Controls.Add(this.grbCan);
            this.Controls.Add(this.pnlDown);
            this.Controls.Add(this.pnlTop);
            this.Controls.Add(this.treeView1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmCansAss";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Cans Association";
            this.Load += new System.EventHandler(this.frmCansAss_Load);
            this.pnlTop.ResumeLayout(false);
            this.pnlDown.ResumeLayout(false);
            this.grbCan.ResumeLayout(false);
            this.grbCan.PerformLayout();
            this.grbprod.ResumeLayout(false);
            this.grbprod.PerformLayout();
            this.grbType.ResumeLayout(false);
            this.grbType.PerformLayout();
            this.grbqta.ResumeLayout(false);
            this.grbqta.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion
    }
}

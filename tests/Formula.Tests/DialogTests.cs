/*
 * Drives the frmCansAss form without real input. It reads the form's private control fields by
 * name and calls TreeView's protected mouse handlers, so clicks and double-clicks reach the form's
 * tree event handlers. Each test builds a sample database, opens the form and presses Process to
 * fill the tree. It then links, unlinks or edits cans, presses Save and reloads the database to
 * check what was stored. In the assertions a can node with StateImageIndex 2 is linked and 1 is
 * not.
 */
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Formula;
using HERO_UnitText;
using Xunit;

namespace Formula.Tests
{
    public class DialogTests
    {
        /// <summary>
        /// Reflection on private instance fields: a wrong name makes GetField return null, so
        /// GetValue throws.
        /// </summary>
        static T Control<T>(frmCansAss form, string name)
        {
            return (T)typeof(frmCansAss).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        static TreeNode Child(TreeNode node, string text)
        {
            return node.Nodes.Cast<TreeNode>().First(n => n.Text == text);
        }

        /// <summary>Raises the tree's own mouse event for a node, as a click or double-click does.</summary>
        static void Mouse(TreeView tree, string handler, TreeNode node, int clicks)
        {
            // Only a single click selects the node first, as a real click does before
            // NodeMouseClick is raised.
            if (clicks == 1)
                tree.SelectedNode = node;
            // Invoking the protected OnNodeMouseClick or OnNodeMouseDoubleClick raises the event
            // the form handles.
            typeof(TreeView).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(tree, new object[] { new TreeNodeMouseClickEventArgs(node, MouseButtons.Left, clicks, 0, 0) });
        }

        static frmCansAss Open(string dir)
        {
            // The sample is loaded before the form is built.
            Sample.Load(dir);
            // The form's image list gets 16 blank 16×16 images, so every image index the tree may
            // use exists.
            ImageClassList.myImagesList = new ImageList();
            for (int i = 0; i < 16; i++)
                ImageClassList.myImagesList.Images.Add(new Bitmap(16, 16));
            frmCansAss form = new frmCansAss();
            // Show and DoEvents let the form's load handling run and its controls be created
            // before the test touches them.
            form.Show();
            Application.DoEvents();
            return form;
        }

        [Theory]
        [InlineData(2)]
        [InlineData(4)]
        public void ProcessLinkEditAndSaveACan(int nSF)
        {
            string dir = Sample.NewFolder();
            Sample.Create(dir, nSF);
            frmCansAss form = Open(dir);
            // Only the group-by boxes named ChkSF are kept, in the order the box holds them.
            string[] levelBoxes = Control<GroupBox>(form, "grbGroupBy").Controls.Cast<Control>()
                .Where(c => c.Name.StartsWith("ChkSF")).Select(c => c.Text).ToArray();
            // Take(nSF - 1) gives "Brand" for nSF = 2 and all three names for nSF = 4.
            Assert.Equal(new[] { "Brand", "Product", "Line" }.Take(nSF - 1), levelBoxes);

            Control<Button>(form, "btnProcess").PerformClick();
            TreeView tree = Control<TreeView>(form, "treeView1");
            TreeNode level = tree.Nodes.Cast<TreeNode>().Last();
            // Descends from the last root node through nodes whose text starts with "A" until it
            // reaches the last level "L"; with nSF = 2 the loop still runs once from the root.
            while (level.Text.StartsWith("A"))
                level = level.Nodes.Cast<TreeNode>().First(n => n.Text == "L" || n.Text.StartsWith("A"));
            Assert.Equal(2, Child(Child(level, "BW"), "1L").StateImageIndex);
            TreeNode can = Child(Child(level, "BD"), "5L");
            Assert.Equal(1, can.StateImageIndex);

            // A click on a can that is not linked changes nothing.
            Mouse(tree, "OnNodeMouseClick", Child(Child(level, "BW"), "5L"), 1);
            // A double-click on an unlinked can links it.
            Mouse(tree, "OnNodeMouseDoubleClick", can, 2);
            Assert.Equal(2, can.StateImageIndex);
            // The single click selects the newly linked can so the edits below apply to it.
            Mouse(tree, "OnNodeMouseClick", can, 1);
            Control<UnitRichTextBox>(form, "utPrice").Number = 12.5;
            Control<RadioButton>(form, "rdbprod").Checked = true;
            Control<UnitRichTextBox>(form, "txtqta2").Number = 3;
            Control<RadioButton>(form, "rdbw2").Checked = true;
            Control<CheckBox>(form, "chkall2").Checked = true;
            // A double-click on a linked can unlinks it.
            TreeNode linked = Child(Child(level, "BW"), "1L");
            Mouse(tree, "OnNodeMouseDoubleClick", linked, 2);
            Assert.Equal(1, linked.StateImageIndex);
            Control<Button>(form, "btnSave").PerformClick();
            form.Close();

            // The reload expects only the BD/5L association: BW/1L was unlinked. search(2, 2)
            // finds it by can 2 and base 2.
            LastLevel last = Sample.Last(Sample.Load(dir));
            Assert.Single(last.cansAss);
            CansAss saved = last.cansAss[last.cansAss.search(2, 2)];
            // The float fields hold the price 12.5 and quantity 3 typed above; bfQuantity stays 0
            // and both checked options read true.
            Assert.Equal(new object[] { 12.5f, 3f, 0f, true, true }, new object[] { saved.price, saved.fpQuantity, saved.bfQuantity, saved.fpByWeight, saved.fpAll });
        }

        [Fact]
        public void AnEditKeptWhenAnotherCanIsClickedIsSaved()
        {
            string dir = Sample.NewFolder();
            Sample.Create(dir, 2);
            frmCansAss form = Open(dir);
            Control<Button>(form, "btnProcess").PerformClick();
            TreeView tree = Control<TreeView>(form, "treeView1");
            TreeNode white = Child(tree.Nodes.Cast<TreeNode>().Last(), "BW");
            Mouse(tree, "OnNodeMouseClick", Child(white, "1L"), 1);
            Control<UnitRichTextBox>(form, "utPrice").Number = 7.25;
            // Leaving 1L for 5L and coming back must keep the price typed on 1L, so the edit is
            // held when another can is clicked.
            Mouse(tree, "OnNodeMouseClick", Child(white, "5L"), 1);
            Mouse(tree, "OnNodeMouseClick", Child(white, "1L"), 1);
            Assert.Equal(7.25, Control<UnitRichTextBox>(form, "utPrice").Number);
            Control<Button>(form, "btnSave").PerformClick();
            form.Close();

            LastLevel last = Sample.Last(Sample.Load(dir));
            Assert.Equal(7.25f, last.cansAss[last.cansAss.search(1, 1)].price);
        }

        [Fact]
        public void EachGroupByBoxAppliesToItsOwnLevel()
        {
            string dir = Sample.NewFolder();
            DbStructure s = Sample.Create(dir, 4);
            // A second intermediate level B2 under A1, with its own last level, puts two last
            // levels at the same depth below A1.
            IntermediateLevel b2 = new IntermediateLevel(2, "B2", "Level B2");
            ((IntermediateLevel)s.firstLevels[0]).nextLevels.Add(b2);
            b2.nextLevels.Add(new LastLevel(1, "L", "Last under B2"));
            s.saveAll();
            frmCansAss form = Open(dir);
            ((CheckBox)Control<GroupBox>(form, "grbGroupBy").Controls["ChkCA3"]).Checked = false;
            Control<Button>(form, "btnProcess").PerformClick();
            TreeNode a1 = Control<TreeView>(form, "treeView1").Nodes[0];
            form.Close();

            // The last levels under both A2 and B2 list no bases, while A1 and A2 do.
            Assert.Equal(new[] { 0, 0 }, new[] { Child(Child(a1, "A2"), "L").Nodes.Count, Child(Child(a1, "B2"), "L").Nodes.Count });
            Assert.Equal(new[] { 2, 2 }, new[] { a1.Nodes.Count - 2, Child(a1, "A2").Nodes.Count - 2 });
        }
    }
}

/*
 * Drives the main window and its helper classes through the fixture the base class sets up, which
 * supplies the form, a folder node, a part-table node under it and the root directory on disk.
 * Each test changes the tree, the search box, the grid or the files, then checks the panel's
 * buttons, the selected node, the grid's contents or what a file read returns.
 */
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Xunit;

namespace FlangeBox.Tests
{
    public class WindowTests : Library
    {
        /// <summary>
        /// Reads the panel's buttons again on each access, so it reflects whatever the last tree
        /// selection or search put there.
        /// </summary>
        Button[] Buttons { get { return Form.panel.Controls.Cast<Button>().ToArray(); } }

        [Fact]
        public void BrowseShowsAButtonPerChildThatSelectsItsNode()
        {
            Form.tree.SelectedNode = Folder;
            Button button = Assert.Single(Buttons);
            Assert.Equal("Flange", button.Text);
            // OnMouseDown is protected, so reflection raises it directly with a single left-button
            // press at the origin, as a real press would deliver it.
            typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(button, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0) });
            Assert.Same(Db, Form.tree.SelectedNode);
            Assert.Equal(3, Form.dgv.RowCount);
            Assert.Equal("DN80", Form.dgv[0, 1].Value);
            // Overwrites the table file with a list of strings; reading that file back as a
            // DataTable must then throw rather than return a table.
            FileHelper.Serialize2(Db.Tag.ToString(), new List<string> { "DN80" });
            Assert.Throws<SerializationException>(() => FileHelper.DeSerialize2<DataTable>(Db.Tag.ToString()));
        }

        [Fact]
        public void SearchShowsAButtonPerFolderFoundAtAnyDepth()
        {
            // The new folder sits two levels below Data, so the search has to descend past the top
            // folders to find it.
            Directory.CreateDirectory(Path.Combine(Dir, "Data", "01_Flange", "02_Blind"));
            Form.LoadTree();
            Form.searchBox.Text = "Blind";
            Form.Search();
            Assert.Equal("Blind", Assert.Single(Buttons).Text);
        }

        [Fact]
        public void PartTableRefusesTextInADimensionColumn()
        {
            // Showing the form creates the grid's window, which in-place editing needs.
            Form.Show();
            Form.tree.SelectedNode = Db;
            DataGridView dgv = Form.dgv;
            // Types text into a cell of row 0, then tries to move to another column; if the value
            // is refused, the current cell stays where it was.
            void Edit(int column, string text, int next)
            {
                dgv.CurrentCell = dgv[column, 0];
                dgv.BeginEdit(true);
                dgv.EditingControl.Text = text;
                dgv.CurrentCell = dgv[next, 0];
            }
            Edit(1, "abc", 2);
            Assert.Equal(1, dgv.CurrentCell.ColumnIndex);
            Assert.Equal("请输入数字", dgv.Rows[0].ErrorText);
            // An empty value in column 1 is accepted, and column 4 takes plain text, so the row's
            // error text is cleared.
            Edit(1, "", 4);
            Edit(4, "S", 0);
            Assert.Equal(0, dgv.CurrentCell.ColumnIndex);
            Assert.Equal("", dgv.Rows[0].ErrorText);
            Assert.Equal("S", dgv[4, 0].Value);
        }

        [Fact]
        public void OnlyPlainDecimalsAreDigital()
        {
            Assert.True(DataValidate.VerificationIsDigital("2.5"));
            // A trailing point fails the check, and so does a leading minus sign.
            Assert.False(DataValidate.VerificationIsDigital("2."));
            Assert.False(DataValidate.VerificationIsDigital("-1"));
        }

        [Fact]
        public void ButtonTakesTheImageOfAFolderOrOfALeafsFolder()
        {
            Panel panel = new Panel();
            CreateControl createControl = new CreateControl();
            createControl.NewButton(panel, new Point(), new Size(10, 10), Folder, null);
            createControl.NewButton(panel, new Point(), new Size(10, 10), Db, null);
            // Once the folder's image file is deleted, the third button, made for the same table
            // node, gets no image.
            File.Delete(Path.Combine(Dir, "Data", "01_Flange", "image.png"));
            createControl.NewButton(panel, new Point(), new Size(10, 10), Db, null);
            Button[] buttons = panel.Controls.Cast<Button>().ToArray();
            Assert.Equal(new object[] { Folder.Tag, Db.Tag, Db.Tag }, buttons.Select(b => b.Tag));
            Assert.Equal(new[] { "Flange", "Flange", "Flange" }, buttons.Select(b => b.Text));
            Assert.Equal(new[] { true, true, false }, buttons.Select(b => b.Image != null));
        }

        [Fact]
        public void MenuItemCallsItsHandler()
        {
            string clicked = null;
            ContextMenuStrip menu = CreateControl.NewContextMenuStrip(new List<string> { "a", "b" },
                new List<System.EventHandler> { (s, e) => clicked = "a", (s, e) => clicked = "b" });
            // Labels and handlers are paired by index, so item 1 runs the second handler.
            menu.Items[1].PerformClick();
            Assert.Equal("b", clicked);
        }

        [Fact]
        public void TreeDropsNamePrefixesAndListsOnlyPartTables()
        {
            File.WriteAllText(Path.Combine(Dir, "Data", "01_Flange", "02_Blind.db"), "");
            Form.LoadTree();
            Assert.Equal("Flange", Folder.Text);
            // Sorting the names makes the check independent of the order in which the file system
            // lists them.
            Assert.Equal(new[] { "Flange", "Blind" }, Folder.Nodes.Cast<TreeNode>().Select(n => n.Text).OrderByDescending(t => t));
        }
    }
}

/*
 * A Windows Forms window browses a parts library folder and drives SolidWorks through
 * SldWorkService to build parts from table rows. The tree mirrors the data folder. Selecting a
 * folder node fills the button panel with its child nodes, and selecting a .db node loads that
 * file into the grid as a DataTable. Pressing a button selects the matching tree node, which shows
 * it in turn. The selected .db path also names the template, the .SLDPRT of the same name beside
 * it, which generating, previewing, checking and template saving all use. Most actions run through
 * Run, so a failure shows as a message box.
 */
namespace FlangeBox {
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using Models;
    using SolidWorks.Interop.swconst;

    /// <summary>
    /// 主窗口：零件库目录、零件表与生成
    /// </summary>
    public class MainForm : Form {
        /// <summary>
        /// Starts as the Data folder beside the executable. OpenFolder_Click replaces it, and
        /// Search and the export dialog start from it.
        /// </summary>
        internal string dataDir = Path.Combine(Application.StartupPath, "Data");
        internal TreeView tree = new TreeView();
        internal FlowLayoutPanel panel = new FlowLayoutPanel();
        internal DataGridView dgv = new DataGridView();
        internal TextBox searchBox = new TextBox();
        internal CheckBox configPropBox = new CheckBox();
        internal ToolStripStatusLabel status = new ToolStripStatusLabel();
        /// <summary>
        /// Each SolidWorks action calls ConnectSw on this shared service before using it, either
        /// directly or through OpenTemplate.
        /// </summary>
        internal SldWorkService sw = new SldWorkService();
        FlangeBoxService service = new FlangeBoxService();
        CreateControl createControl = new CreateControl();

        public MainForm() {
            Text = "FlangeBox";
            Size = new Size(1000, 700);
            Button searchButton = new Button { Text = "搜索" };
            searchButton.Click += (s, e) => Run(Search);
            Button generateButton = new Button { Text = "生成" };
            generateButton.Click += (s, e) => Run(Generate);
            configPropBox.Text = "配置属性";
            configPropBox.AutoSize = true;
            FlowLayoutPanel bar = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 32 };
            bar.Controls.AddRange(new Control[] { searchBox, searchButton, configPropBox, generateButton });
            tree.Dock = DockStyle.Left;
            tree.Width = 220;
            tree.HideSelection = false;
            tree.AfterSelect += (s, e) => ShowNode(e.Node);
            tree.ContextMenuStrip = FlangeBox.CreateControl.NewContextMenuStrip(
                new List<string> { "打开目录", "生成预览图", "检查参数", "导出设计表", "生成模板" },
                new List<EventHandler> { OpenFolder_Click, (s, e) => Run(SavePreview), (s, e) => Run(CheckParameters), ExportDesignTable_Click, (s, e) => Run(SaveTemplate) });
            panel.Dock = DockStyle.Fill;
            panel.AutoScroll = true;
            dgv.Dock = DockStyle.Bottom;
            dgv.Height = 220;
            dgv.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dgv.MultiSelect = false;
            dgv.AllowUserToAddRows = false;
            dgv.CellValidating += Dgv_CellValidating;
            StatusStrip statusStrip = new StatusStrip();
            statusStrip.Items.Add(status);
            // Order matters for docking: WinForms docks from the end of the collection. The status
            // strip, toolbar, tree and grid take their edges first, and the Fill panel gets what
            // remains.
            Controls.AddRange(new Control[] { panel, dgv, tree, bar, statusStrip });
            LoadTree();
        }

        /// <summary>
        /// 加载零件库目录，没有目录时为空
        /// </summary>
        internal void LoadTree() {
            tree.Nodes.Clear();
            if (!Directory.Exists(dataDir)) return;
            // The root's Tag is the folder path. The code reads every node's Tag as a path
            // (ShowNode, SelectedTemplate), and FindNode matches Tags against the full directory
            // paths found by Search.
            TreeNode root = new TreeNode(Path.GetFileName(dataDir)) { Tag = dataDir };
            service.LoadDirAndFile(root, new DirectoryInfo(dataDir));
            tree.Nodes.Add(root);
            root.Expand();
        }

        private void OpenFolder_Click(object sender, EventArgs e) {
            string dir = FileHelper.OpenFolderDialog(dataDir);
            // Null leaves both the current folder and the tree as they are.
            if (dir != null) {
                dataDir = dir;
                LoadTree();
            }
        }

        private void ShowNode(TreeNode node) {
            // A node whose path ends in .db is a parts table. Any other node is treated as a
            // folder whose children become buttons.
            string path = node.Tag.ToString();
            if (path.EndsWith(".db")) {
                // Loading runs through Run, so a file that fails to deserialize shows a message
                // and the form keeps working.
                Run(() => dgv.DataSource = FileHelper.DeSerialize2<DataTable>(path));
            } else {
                ShowButtons(node.Nodes.Cast<TreeNode>());
            }
        }

        private void ShowButtons(IEnumerable<TreeNode> nodes) {
            panel.Controls.Clear();
            foreach (TreeNode node in nodes) {
                // Button_MouseDown finds the node again by the button's Tag. A button whose Tag
                // matches no node's Tag sets SelectedNode to null.
                createControl.NewButton(panel, new Point(), new Size(160, 160), node, Button_MouseDown);
            }
        }

        private void Button_MouseDown(object sender, MouseEventArgs e) {
            // Setting SelectedNode raises AfterSelect, so pressing a button opens that folder's
            // buttons or loads that table into the grid.
            tree.SelectedNode = FindNode(tree.Nodes, (sender as Button).Tag);
        }

        private TreeNode FindNode(TreeNodeCollection nodes, object tag) {
            foreach (TreeNode node in nodes) {
                // The search is depth-first and checks each parent before its children, and the
                // first match wins. Equals(object, object) compares by value, so path strings
                // match even when they are different instances.
                TreeNode found = Equals(node.Tag, tag) ? node : FindNode(node.Nodes, tag);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>
        /// 模糊查询目录
        /// </summary>
        internal void Search() {
            List<DirectoryInfo> listDir = new List<DirectoryInfo>();
            // Each folder that GetRetrievedDir puts in listDir is mapped back to its tree node by
            // full path.
            service.GetRetrievedDir(listDir, new DirectoryInfo(dataDir), searchBox.Text);
            ShowButtons(listDir.Select(dir => FindNode(tree.Nodes, dir.FullName)));
        }

        /// <summary>
        /// 尺寸列只接受数字，空值不改
        /// </summary>
        private void Dgv_CellValidating(object sender, DataGridViewCellValidatingEventArgs e) {
            string value = e.FormattedValue.ToString();
            // Column 0, the configuration name, and columns whose names start with $ accept any
            // text. For example, "abc" typed under D1@草图1 cancels the edit and sets the row error,
            // while an empty string always passes.
            e.Cancel = e.ColumnIndex > 0 && !dgv.Columns[e.ColumnIndex].Name.StartsWith("$")
                && value != "" && !DataValidate.VerificationIsDigital(value);
            dgv.Rows[e.RowIndex].ErrorText = e.Cancel ? "请输入数字" : "";
        }

        /// <summary>
        /// 所选零件表旁的模板模型
        /// </summary>
        private string SelectedTemplate() {
            // Throws unless a .db node is selected. ChangeExtension then swaps only the extension,
            // so Data/01_Flange/Flange.db gives Data/01_Flange/Flange.SLDPRT.
            if (tree.SelectedNode == null || !tree.SelectedNode.Tag.ToString().EndsWith(".db"))
                throw new Exception("请先选择零件表。");
            return Path.ChangeExtension(tree.SelectedNode.Tag.ToString(), ".SLDPRT");
        }

        /// <summary>
        /// Leaves the template open as the active document. SavePreview and CheckParameters close
        /// it again with CloseDoc.
        /// </summary>
        private string OpenTemplate() {
            string tempPath = SelectedTemplate();
            if (!File.Exists(tempPath))
                throw new Exception("未找到模板：" + tempPath);
            sw.ConnectSw();
            sw.OpenDoc(tempPath, "");
            return tempPath;
        }

        /// <summary>
        /// 按所选规格生成零件并插入当前装配体
        /// </summary>
        internal void Generate() {
            string tempPath = SelectedTemplate();
            string partName = tree.SelectedNode.Text;
            List<Parameter> listParam = service.GetParameterInfo(dgv);
            // A selected grid row is required. Its first cell is the configuration name, for
            // example DN80.
            string configName = dgv.SelectedRows[0].Cells[0].Value.ToString();
            sw.ConnectSw();
            string asmTitle;
            // Throws when the active document is not a saved assembly. The part is later saved in
            // that assembly's folder, and asmTitle is used to reactivate the assembly.
            string workDir = sw.GetWorkingDir(out asmTitle);
            // For example, table Flange with row DN80 gives Flange-DN80, saved as
            // Flange-DN80.SLDPRT.
            string fileName = partName + "-" + configName;
            int text = (int)swCustomInfoType_e.swCustomInfoText;
            List<Property> listProp = new List<Property> {
                new Property { Name = "名称", Type = text, Value = partName },
                new Property { Name = "规格", Type = text, Value = configName } };
            // The checkbox decides where 名称 and 规格 go: into the configuration's custom properties
            // when checked, and into the document's when unchecked.
            sw.CreateModel(tempPath, fileName, configName, listParam, listProp, configPropBox.Checked);
            // Checked before SaveAs, so a part with errors is neither written nor inserted.
            if (!sw.ModelHasNoErrors())
                throw new Exception("模型有错误：" + fileName);
            string modelPath = Path.Combine(workDir, fileName + ".SLDPRT");
            sw.SaveAs(modelPath);
            // Brings the assembly back by the title that GetWorkingDir returned before the part is
            // inserted.
            sw.SetActivateDoc(asmTitle);
            sw.AsmAddComponent(modelPath);
            status.Text = "已插入：" + modelPath;
        }

        internal void SavePreview() {
            string tempPath = OpenTemplate();
            sw.WhiteBackground();
            // The image goes to image.png in the template's folder at 160×160, the same size as
            // the library buttons.
            sw.SaveAsImage(Path.Combine(Path.GetDirectoryName(tempPath), "image.png"), 160, 160);
            sw.CloseDoc();
            // Rebuilds the buttons for the selected table and its siblings.
            ShowButtons(tree.SelectedNode.Parent.Nodes.Cast<TreeNode>());
        }

        internal void CheckParameters() {
            OpenTemplate();
            try {
                // Starts at 1 to skip the configuration-name column. ExistParameter throws on the
                // first missing name, and the finally block still closes the template.
                for (int i = 1; i < dgv.ColumnCount; i++) {
                    sw.ExistParameter(dgv.Columns[i].Name);
                }
            } finally {
                sw.CloseDoc();
            }
            // Reached only when no column name was missing.
            status.Text = "参数全部存在。";
        }

        private void ExportDesignTable_Click(object sender, EventArgs e) {
            // Null means no file was chosen, so nothing is exported. The export reads the active
            // document, not the selected template.
            string excelPath = FileHelper.SaveFileDialog(dataDir, "设计表", "Excel|*.xls");
            if (excelPath != null) {
                Run(() => {
                    sw.ConnectSw();
                    sw.SaveAsDesignTable(excelPath);
                });
            }
        }

        internal void SaveTemplate() {
            string tempPath = SelectedTemplate();
            sw.ConnectSw();
            // Works on the active document: it strips the design table and the other
            // configurations, then saves the result over the selected table's template path.
            sw.DeleteDesignTableAndConfig();
            sw.SaveAs(tempPath);
            status.Text = "已生成模板。";
        }

        /// <summary>
        /// Only the exception message is shown, and the status label keeps its old text.
        /// </summary>
        private void Run(Action job) {
            try {
                job();
            } catch (Exception ex) {
                MessageBox.Show(ex.Message);
            }
        }
    }
}

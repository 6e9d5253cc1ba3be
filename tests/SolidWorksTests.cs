/*
 * xUnit tests drive MainForm's internal actions and SldWorkService against the in-memory SldWorks
 * and SwDocument classes. Saved files are checked by reading them into a fresh SwDocument,
 * independent of the running application. Most tests select the table node in the tree first, then
 * check documents, status text, panel controls and files on disk. The last two build a small model
 * from text lines and call the service directly.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Models;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using Xunit;

namespace FlangeBox.Tests
{
    public class SolidWorksTests : Library
    {
        /// <summary>
        /// The form's own service, so these calls act on the same application the form uses.
        /// </summary>
        SldWorkService Service { get { return Form.sw; } }

        static double Value(SwDocument doc, string name)
        {
            // A name with no dimension gives null from Parameter, so .Value then throws
            // NullReferenceException.
            return ((SwDimension)doc.Parameter(name)).Value;
        }

        [Fact]
        public void GenerateInsertsTheConvertedPartIntoTheAssembly()
        {
            Form.tree.SelectedNode = Db;
            // Row 1 is DN80 in the sample table: 200, 25, 45 and S.
            Form.dgv.Rows[1].Selected = true;
            Form.configPropBox.Checked = true;
            Form.Generate();
            string saved = Path.Combine(Dir, "Work", "Flange-DN80.SLDPRT");
            SwDocument part = new SwDocument(saved, "");
            // The row's 25 is stored as 0.025 and its 45 as π/4. The equation D2 = D1 / 10 is
            // removed, so D2 keeps its table value.
            Assert.Equal(0.025, Value(part, "D2@草图1"), 9);
            Assert.Equal(Math.PI / 4, Value(part, "D1@草图2"), 9);
            Assert.True(part.FeatureByName("切除-拉伸1").IsSuppressed());
            Assert.Equal("DN80", part.Active.Name);
            // 30 is swCustomInfoText. With the box checked, both properties land on the DN80
            // configuration and none on the document.
            Assert.Equal("30\tDN80", part.Active.Properties["规格"]);
            Assert.Equal("30\tFlange", part.Active.Properties["名称"]);
            Assert.Empty(part.Properties);
            Assert.Empty(part.Equations);
            SwDocument assembly = (SwDocument)App.ActiveDoc;
            string[] component = Assert.Single(assembly.Components).Split('\t');
            Assert.Equal(saved, component[0]);
            // The component line holds the saved path and three coordinates, compared within 1e-9
            // by Close.
            Assert.Equal(new[] { 0.25, 0.2, -0.125 }, component.Skip(1).Select(double.Parse), new Close());

            // Clears the DN80 selection so that SelectedRows[0] becomes DN50.
            Form.dgv.ClearSelection();
            Form.dgv.Rows[0].Selected = true;
            Form.configPropBox.Checked = false;
            Form.Generate();
            part = new SwDocument(Path.Combine(Dir, "Work", "Flange-DN50.SLDPRT"), "");
            // With the box unchecked, the properties go to the document, and DN50's U leaves the
            // cut unsuppressed.
            Assert.Equal("30\tDN50", part.Properties["规格"]);
            Assert.Empty(part.Active.Properties);
            Assert.False(part.FeatureByName("切除-拉伸1").IsSuppressed());
        }

        class Close : System.Collections.Generic.IEqualityComparer<double>
        {
            public bool Equals(double x, double y) { return Math.Abs(x - y) < 1e-9; }

            /// <summary>
            /// Every value hashes alike so that the tolerance in Equals decides. A real hash could
            /// separate nearly equal values.
            /// </summary>
            public int GetHashCode(double x) { return 0; }
        }

        [Fact]
        public void PreviewSavesTheFolderImageAndClosesTheTemplate()
        {
            Form.tree.SelectedNode = Db;
            Form.SavePreview();
            using (Image image = Image.FromFile(Path.Combine(Dir, "Data", "01_Flange", "image.png")))
            {
                Assert.Equal(160, image.Width);
            }
            // Only the assembly is still open, so the template was closed after the image was
            // saved.
            Assert.Equal("Box.SLDASM", Assert.Single(App.Documents).GetTitle());
            Assert.Single(Form.panel.Controls);
        }

        [Fact]
        public void CheckParametersReportsAMissingName()
        {
            Form.tree.SelectedNode = Db;
            Form.CheckParameters();
            Assert.Equal("参数全部存在。", Form.status.Text);
            DataGridViewColumnCollection columns = Form.dgv.Columns;
            // A column with no matching dimension makes CheckParameters throw with a message
            // naming it, and $ columns are checked as well.
            columns.Add("D9@草图9", "");
            Assert.Equal("不存在尺寸参数：D9@草图9", Assert.Throws<Exception>(() => Form.CheckParameters()).Message);
            columns.Remove("D9@草图9");
            columns.Add("$状态@孔2", "");
            Assert.Equal("不存在尺寸参数：$状态@孔2", Assert.Throws<Exception>(() => Form.CheckParameters()).Message);
            // The finally block closed the template after each failure, leaving only the assembly
            // open.
            Assert.Single(App.Documents);
        }

        [Fact]
        public void DesignTableIsExportedRowByRow()
        {
            string excel = Path.Combine(Dir, "table.xls");
            // Throws while the active document has no design table.
            Assert.StartsWith("获取设计表失败", Assert.Throws<Exception>(() => Service.SaveAsDesignTable(excel)).Message);
            Open(Template);
            Service.SaveAsDesignTable(excel);
            string[] rows = File.ReadAllLines(excel);
            // A header row plus DN50, DN80 and DN100, so index 2 is DN80.
            Assert.Equal(4, rows.Length);
            Assert.Equal("DN80\t200\t25\t45\tS", rows[2]);
        }

        [Fact]
        public void TemplateKeepsNoDesignTableAndOnlyTheActiveConfiguration()
        {
            Form.tree.SelectedNode = Db;
            Open(Template);
            Form.SaveTemplate();
            SwDocument template = new SwDocument(Template, "");
            // The design table is gone and DN80 and DN100 are deleted, while all four features
            // remain.
            Assert.Null(template.GetDesignTable());
            Assert.Equal(new[] { "DN50" }, template.GetConfigurationNames());
            Assert.Equal(4, template.Features.Count);
        }

        [Fact]
        public void WorkingDirNeedsASavedAssembly()
        {
            string asmTitle;
            SldWorkService service = new SldWorkService { swApp = new SldWorks() };
            Assert.Equal("您未打开模型。", Assert.Throws<Exception>(() => service.GetWorkingDir(out asmTitle)).Message);
            // The checks run in order: no document, then a part, then an assembly created by
            // NewDocument, which has no saved path.
            service.swApp.NewDocument(Template, 0, 0, 0);
            Assert.Equal("您当前打开的不是装配体模型。", Assert.Throws<Exception>(() => service.GetWorkingDir(out asmTitle)).Message);
            service.swApp.NewDocument(Path.Combine(Dir, "Work", "Box.SLDASM"), 0, 0, 0);
            Assert.Equal("您当前打开的装配体模型未保存。", Assert.Throws<Exception>(() => service.GetWorkingDir(out asmTitle)).Message);
            // The new assembly is titled DocumentN by NewDocument, so no open document is titled
            // Box.
            Assert.Equal("未打开“Box”会话", Assert.Throws<Exception>(() => service.SetActivateDoc("Box")).Message);
            // The folder none does not exist, so the write fails and SaveAs reports failure.
            Assert.Equal("另存为模型失败。", Assert.Throws<Exception>(() => service.SaveAs(Path.Combine(Dir, "none", "Box.SLDASM"))).Message);
        }

        [Fact]
        public void SetParameterConvertsByTypeAndSuppressesFoldersThroughTheSelection()
        {
            // Two type-2 dimensions, a type-7 dimension and a folder feature, all built from text
            // lines, with the document titled M.
            Service.NewDocument(Model("config\tA", "dim\tD1@s\t2\t0", "dim\tD2@s\t2\t0", "dim\tD3@s\t7\t0", "feature\tF\tFtrFolder\t0\t0"), "M");
            SwDocument doc = (SwDocument)App.ActiveDoc;
            Service.SetParameter(new Parameter("D1@s", "0.5"));
            Service.SetParameter(new Parameter("D2@s", "2500"));
            Service.SetParameter(new Parameter("D3@s", "30"));
            // The three values are checked in file order: D1, D2, D3.
            Assert.Equal(new[] { 500, 2.5, 0.03 }, doc.Dimensions.Select(d => d.Value), new Close());
            // 压缩 suppresses the folder feature and u unsuppresses it, both through a selection.
            Service.SetParameter(new Parameter("$状态@F", "压缩"));
            Assert.True(doc.Features[0].Suppressed);
            Service.SetParameter(new Parameter("$状态@F", "u"));
            Assert.False(doc.Features[0].Suppressed);
            // Nothing stays selected afterwards, so EditDelete removes nothing and returns false.
            Assert.False(doc.EditDelete());
        }

        [Fact]
        public void NewDocumentRebuildPreferenceAndModelErrors()
        {
            Service.NewDocument(Model("config\tA", "feature\tF1\tCut\t0\t0", "feature\tF2\tCut\t0\t3"), "M");
            Service.Rebuild();
            Service.SetUserPreference((swUserPreferenceStringValue_e)7, Dir);
            Assert.Equal("M", ((SwDocument)App.ActiveDoc).GetTitle());
            // The string is stored under preference number 7.
            Assert.Equal(Dir, App.Preferences[7]);
            // F2 carries error code 3, so the model counts as having errors.
            Assert.False(Service.ModelHasNoErrors());
        }
    }
}

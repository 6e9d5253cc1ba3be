using System;
using System.IO;
using System.Windows.Forms;
using FlangeBox;
using SolidWorks.Interop.sldworks;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FlangeBox.Tests
{
    /// <summary>
    /// The host's sample library in a temporary folder, the main window on it, and the SolidWorks
    /// stand-in with the sample assembly open, joined as the host joins them.
    /// </summary>
    public class Library : IDisposable
    {
        /// <summary>
        /// A new GUID per instance gives each fixture its own folder.
        /// </summary>
        protected string Dir = Path.Combine(Path.GetTempPath(), "FlangeBox" + Guid.NewGuid().ToString("N"));
        protected SldWorks App = new SldWorks();
        internal MainForm Form = new MainForm();

        public Library()
        {
            Open(Host.Sample.Write(Dir));
            Form.dataDir = Path.Combine(Dir, "Data");
            Form.LoadTree();
            Form.sw.swApp = App;
        }

        /// <summary>
        /// This assumes the loaded tree has at least one root with one child; otherwise it throws.
        /// </summary>
        protected TreeNode Folder { get { return Form.tree.Nodes[0].Nodes[0]; } }

        protected TreeNode Db { get { return Folder.Nodes[0]; } }

        protected string Template { get { return Path.Combine(Dir, "Data", "01_Flange", "Flange.SLDPRT"); } }

        protected SwDocument Open(string path)
        {
            int errors = 0, warnings = 0;
            return (SwDocument)App.OpenDoc6(path, 0, 1, "", ref errors, ref warnings);
        }

        protected string Model(params string[] lines)
        {
            // Each call overwrites the same Model.SLDPRT, one line per argument.
            string path = Path.Combine(Dir, "Model.SLDPRT");
            File.WriteAllLines(path, lines);
            return path;
        }

        public void Dispose()
        {
            Form.Dispose();
            Directory.Delete(Dir, true);
        }
    }
}

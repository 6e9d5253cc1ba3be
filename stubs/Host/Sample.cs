// Stand-in for SolidWorks: writes the sample library (Data/01_Flange) and the saved sample assembly
// (Work/Box.SLDASM) beside the host, where none is yet.
namespace Host
{
    using System.Data;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Text;
    using FlangeBox;

    public static class Sample
    {
        /// <summary>
        /// Returns the sample assembly's path.
        /// </summary>
        public static string Write(string dir)
        {
            string part = Path.Combine(dir, "Data", "01_Flange");
            string assembly = Path.Combine(dir, "Work", "Box.SLDASM");
            if (File.Exists(assembly)) return assembly;
            Directory.CreateDirectory(part);
            Directory.CreateDirectory(Path.GetDirectoryName(assembly));
            using (Bitmap image = new Bitmap(64, 64))
            {
                image.Save(Path.Combine(part, "image.png"), ImageFormat.Png);
            }
            string[] columns = { "规格", "D1@草图1", "D2@草图1", "D1@草图2", "$状态@切除-拉伸1" };
            string[][] rows = { new[] { "DN50", "165", "18", "90", "U" }, new[] { "DN80", "200", "25", "45", "S" }, new[] { "DN100", "220", "22", "60", "U" } };
            DataTable table = new DataTable("Flange");
            foreach (string column in columns) table.Columns.Add(column);
            foreach (string[] row in rows) table.Rows.Add(row);
            FileHelper.Serialize2(Path.Combine(part, "Flange.db"), table);
            // Writes the part as tab-separated text that SwDocument parses line by line, whereas a
            // real SolidWorks part file is a binary document.
            File.WriteAllLines(Path.Combine(part, "Flange.SLDPRT"), new[] {
                "config\tDN50\tactive", "config\tDN80", "config\tDN100",
                "dim\tD1@草图1\t0\t0.165", "dim\tD2@草图1\t0\t0.018", "dim\tD1@草图2\t1\t1.5707963267948966",
                "feature\t草图1\tProfileFeature\t0\t0", "feature\t凸台-拉伸1\tExtrusion\t0\t0",
                "feature\t草图2\tProfileFeature\t0\t0", "feature\t切除-拉伸1\tCut\t0\t0",
                "equation\t\"D2@草图1\" = \"D1@草图1\" / 10",
                "table\t" + string.Join("\t", columns),
                "table\t" + string.Join("\t", rows[0]), "table\t" + string.Join("\t", rows[1]), "table\t" + string.Join("\t", rows[2]) }, Encoding.UTF8);
            File.WriteAllLines(assembly, new[] { "config\t默认\tactive", "box\t-0.1\t-0.1\t-0.1\t0.2\t0.4\t0.1" }, Encoding.UTF8);
            return assembly;
        }
    }
}

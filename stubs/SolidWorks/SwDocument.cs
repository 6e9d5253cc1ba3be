// Stand-in for SolidWorks: a part or assembly kept in memory. Its file is plain text, one entry a
// line, fields split by tabs:
//   config <name> [active] | cprop <config> <name> <type> <value> | prop <name> <type> <value>
//   dim <name> <dimension type> <system value> | feature <name> <type name> <suppressed 0/1> <error code>
//   equation <text> | table <cells of a design-table row> | box <x1 y1 z1 x2 y2 z2> | component <file> <x> <y> <z>
namespace SolidWorks.Interop.sldworks
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;

    public class SwDocument : ModelDoc2, PartDoc, AssemblyDoc, ModelDocExtension, ModelView, DesignTable, IEquationMgr
    {
        internal string path = "";
        string title;
        readonly int type;
        object selection;
        public List<SwConfiguration> Configurations = new List<SwConfiguration>();
        public SwConfiguration Active;
        public List<SwDimension> Dimensions = new List<SwDimension>();
        public List<SwFeature> Features = new List<SwFeature>();
        public Dictionary<string, string> Properties = new Dictionary<string, string>();
        public List<string> Equations = new List<string>();
        public List<string> DesignTableRows;
        public double[] Box = new double[6];
        public List<string> Components = new List<string>();

        public SwDocument(string fileName, string title)
        {
            this.title = title;
            string extension = Path.GetExtension(fileName).ToUpper();
            type = extension == ".SLDPRT" ? 1 : extension == ".SLDASM" ? 2 : 0;
            foreach (string line in File.ReadAllLines(fileName, Encoding.UTF8))
            {
                string[] f = line.Split('\t');
                string rest = line.Substring(f[0].Length).TrimStart('\t');
                switch (f[0])
                {
                    case "config":
                        Configurations.Add(new SwConfiguration { Name = f[1] });
                        if (f.Length > 2) Active = Configurations.Last();
                        break;
                    case "cprop": Configurations.Find(c => c.Name == f[1]).Properties[f[2]] = f[3] + "\t" + f[4]; break;
                    case "prop": Properties[f[1]] = f[2] + "\t" + f[3]; break;
                    case "dim": Dimensions.Add(new SwDimension { Name = f[1], Type = int.Parse(f[2]), Value = Number(f[3]) }); break;
                    case "feature": Features.Add(new SwFeature { Name = f[1], TypeName = f[2], Suppressed = f[3] == "1", ErrorCode = int.Parse(f[4]) }); break;
                    case "equation": Equations.Add(rest); break;
                    case "table": (DesignTableRows = DesignTableRows ?? new List<string>()).Add(rest); break;
                    case "box": Box = f.Skip(1).Select(Number).ToArray(); break;
                    case "component": Components.Add(rest); break;
                }
            }
            Active = Active ?? Configurations.FirstOrDefault();
        }

        static double Number(string text) { return double.Parse(text, CultureInfo.InvariantCulture); }

        static string Text(double value) { return value.ToString("R", CultureInfo.InvariantCulture); }

        IEnumerable<string> Lines()
        {
            foreach (SwConfiguration c in Configurations)
            {
                yield return "config\t" + c.Name + (c == Active ? "\tactive" : "");
                foreach (var p in c.Properties) yield return "cprop\t" + c.Name + "\t" + p.Key + "\t" + p.Value;
            }
            foreach (var p in Properties) yield return "prop\t" + p.Key + "\t" + p.Value;
            foreach (SwDimension d in Dimensions) yield return string.Join("\t", "dim", d.Name, d.Type, Text(d.Value));
            foreach (SwFeature f in Features) yield return string.Join("\t", "feature", f.Name, f.TypeName, f.Suppressed ? 1 : 0, f.ErrorCode);
            foreach (string e in Equations) yield return "equation\t" + e;
            foreach (string r in DesignTableRows ?? new List<string>()) yield return "table\t" + r;
            yield return "box\t" + string.Join("\t", Box.Select(Text));
            foreach (string c in Components) yield return "component\t" + c;
        }

        public object ActiveView { get { return this; } }

        public ModelDocExtension Extension { get { return this; } }

        public int FrameLeft { get; set; }

        public int FrameTop { get; set; }

        public int FrameWidth { get; set; }

        public int FrameHeight { get; set; }

        public int FrameState { get; set; }

        public new int GetType() { return type; }

        public string GetTitle() { return title; }

        public string GetPathName() { return path; }

        public bool SetTitle2(string newTitle)
        {
            SldWorks.Log(title + ": SetTitle2 " + newTitle);
            title = newTitle;
            return true;
        }

        /// <summary>
        /// These view members have empty bodies here, while SolidWorks resizes the FeatureManager
        /// pane, shows the named view and zooms to fit.
        /// </summary>
        public void SetFeatureManagerWidth(int width) { }

        public void ShowNamedView2(string viewName, int viewId) { }

        public void ViewZoomtofit2() { }

        /// <summary>
        /// Returns true without recomputing anything, so equations never change dimension values.
        /// SolidWorks rebuilds the model and evaluates its equations.
        /// </summary>
        public bool EditRebuild3() { return true; }

        /// <summary>
        /// No renderer: writes a blank white bitmap of the asked size.
        /// </summary>
        public bool SaveBMP(string fileName, int width, int height)
        {
            using (Bitmap bitmap = new Bitmap(width, height))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.White);
                bitmap.Save(fileName, ImageFormat.Bmp);
            }
            return true;
        }

        public bool SaveAs(string fileName)
        {
            try
            {
                File.WriteAllLines(fileName, Lines(), Encoding.UTF8);
            }
            catch (IOException)
            {
                return false;
            }
            path = Path.GetFullPath(fileName);
            title = Path.GetFileName(fileName);
            SldWorks.Log(title + ": SaveAs " + path);
            return true;
        }

        public DesignTable GetDesignTable() { return DesignTableRows == null ? null : this; }

        /// <summary>
        /// Returns true without opening the table, whereas SolidWorks opens the design table for
        /// editing.
        /// </summary>
        public bool EditTable() { return true; }

        /// <summary>
        /// Writes each stored row as a tab-separated text line, not an Excel workbook as SolidWorks
        /// does.
        /// </summary>
        public bool SaveAsExcelFile(string fileName)
        {
            File.WriteAllLines(fileName, DesignTableRows, Encoding.UTF8);
            return true;
        }

        /// <summary>
        /// Keeps a single selection and ignores coordinates, append and mark. Any type other than
        /// DESIGNTABLE is looked up only as a feature name, whereas SolidWorks selects any entity
        /// of the given type and can add to a selection set.
        /// </summary>
        public bool SelectByID2(string name, string type, double x, double y, double z, bool append, int mark, object callout, int selectOption)
        {
            selection = type == "DESIGNTABLE" ? DesignTableRows : (object)FeatureByName(name);
            return selection != null;
        }

        public void ClearSelection2(bool all) { selection = null; }

        public bool EditDelete()
        {
            SldWorks.Log(title + ": EditDelete " + ((selection as SwFeature)?.Name ?? "design table"));
            if (selection == DesignTableRows) DesignTableRows = null;
            else Features.Remove(selection as SwFeature);
            return selection != null;
        }

        public bool EditSuppress2() { return (selection as SwFeature)?.SetSuppression(0) ?? false; }

        public bool EditUnsuppress2() { return (selection as SwFeature)?.SetSuppression(2) ?? false; }

        public string[] GetConfigurationNames() { return Configurations.Select(c => c.Name).ToArray(); }

        public bool DeleteConfiguration(string name)
        {
            SwConfiguration configuration = Configurations.Find(c => c.Name == name);
            if (configuration == null || configuration == Active) return false;
            SldWorks.Log(title + ": DeleteConfiguration " + name);
            return Configurations.Remove(configuration);
        }

        public Configuration GetActiveConfiguration() { return Active; }

        public object Parameter(string name) { return Dimensions.Find(d => d.Name == name); }

        public Feature FeatureByName(string name) { return Features.Find(f => f.Name == name); }

        public int GetFeatureCount() { return Features.Count; }

        public object FeatureByPositionReverse(int position) { return Features[Features.Count - 1 - position]; }

        public bool AddCustomInfo2(string name, int type, string value)
        {
            SldWorks.Log(title + ": AddCustomInfo2 " + name + " = " + value);
            Properties[name] = type + "\t" + value;
            return true;
        }

        public IEquationMgr GetEquationMgr() { return this; }

        public int GetCount() { return Equations.Count; }

        public int Delete(int index)
        {
            SldWorks.Log(title + ": delete equation " + Equations[index]);
            Equations.RemoveAt(index);
            return 0;
        }

        /// <summary>
        /// Returns a copy of the fixed box read from the file and ignores options, while SolidWorks
        /// computes the bounding box from the geometry.
        /// </summary>
        public object GetBox(int options) { return Box.Clone(); }

        /// <summary>
        /// Records only the file name and position, without checking that the file exists.
        /// SolidWorks loads the part and places it as a component.
        /// </summary>
        public bool AddComponent(string fileName, double x, double y, double z)
        {
            Components.Add(string.Join("\t", fileName, Text(x), Text(y), Text(z)));
            SldWorks.Log(title + ": AddComponent " + Components.Last());
            return true;
        }
    }

    public class SwConfiguration : Configuration, CustomPropertyManager
    {
        string name;
        public Dictionary<string, string> Properties = new Dictionary<string, string>();

        public string Name
        {
            get { return name; }
            set
            {
                if (name != null) SldWorks.Log("configuration " + name + " renamed " + value);
                name = value;
            }
        }

        public CustomPropertyManager CustomPropertyManager { get { return this; } }

        public int Add2(string name, int type, string value)
        {
            SldWorks.Log("configuration " + Name + ": Add2 " + name + " = " + value);
            Properties[name] = type + "\t" + value;
            return 1;
        }
    }

    public class SwDimension : Dimension
    {
        public string Name;
        public int Type;
        public double Value;

        public new int GetType() { return Type; }

        /// <summary>
        /// Ignores whichConfigurations and keeps one value for all configurations, whereas
        /// SolidWorks sets this, all or the named configurations.
        /// </summary>
        public int SetSystemValue2(double value, int whichConfigurations)
        {
            SldWorks.Log(Name + " = " + value);
            Value = value;
            return 0;
        }
    }

    public class SwFeature : Feature
    {
        public string TypeName;
        public bool Suppressed;
        public int ErrorCode;

        public string Name { get; set; }

        public bool IsSuppressed() { return Suppressed; }

        public string GetTypeName2() { return TypeName; }

        public int GetErrorCode() { return ErrorCode; }

        /// <summary>
        /// 0 suppresses; 1 or 2 unsuppresses.
        /// </summary>
        public bool SetSuppression(int state)
        {
            SldWorks.Log(Name + (state == 0 ? " suppressed" : " unsuppressed"));
            Suppressed = state == 0;
            return true;
        }
    }
}

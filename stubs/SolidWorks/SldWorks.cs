// Stand-in for SolidWorks: the running application that FlangeBox drives. It keeps its documents in
// memory, reads and writes them as plain text (see SwDocument) and renders nothing.
namespace SolidWorks.Interop.sldworks
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    public class SldWorks : ISldWorks
    {
        public List<SwDocument> Documents = new List<SwDocument>();
        public Dictionary<int, object> Preferences = new Dictionary<int, object>();
        SwDocument active;
        int created;

        public bool Visible { get; set; }

        public object ActiveDoc { get { return active; } }

        /// <summary>
        /// One line for each call that changes a document.
        /// </summary>
        public static void Log(string text)
        {
            Console.WriteLine("SolidWorks stand-in: " + text);
        }

        /// <summary>
        /// Ignores type, options and warnings, and sets errors to 1 only when the file is missing.
        /// SolidWorks opens the file as the given document type and reports error and warning
        /// flags.
        /// </summary>
        public ModelDoc2 OpenDoc6(string fileName, int type, int options, string configuration, ref int errors, ref int warnings)
        {
            string path = Path.GetFullPath(fileName);
            SwDocument doc = Documents.Find(d => d.GetPathName() == path);
            if (doc == null)
            {
                if (!File.Exists(path))
                {
                    errors = 1;
                    return null;
                }
                doc = new SwDocument(path, Path.GetFileName(path));
                doc.path = path;
                Documents.Add(doc);
                Log("OpenDoc6 " + path);
            }
            doc.Active = doc.Configurations.Find(c => c.Name == configuration) ?? doc.Active;
            return active = doc;
        }

        public object ActivateDoc(string title)
        {
            SwDocument doc = Documents.Find(d => d.GetTitle() == title);
            if (doc != null) active = doc;
            return doc;
        }

        public object NewDocument(string templateName, int paperSize, double width, double height)
        {
            SwDocument doc = new SwDocument(templateName, "Document" + ++created);
            Documents.Add(doc);
            Log("NewDocument " + doc.GetTitle() + " from " + templateName);
            return active = doc;
        }

        public void CloseDoc(string title)
        {
            Documents.RemoveAll(d => d.GetTitle() == title);
            if (!Documents.Contains(active)) active = Documents.LastOrDefault();
            Log("CloseDoc " + title);
        }

        public bool SetUserPreferenceStringValue(int preference, string value)
        {
            Preferences[preference] = value;
            return true;
        }

        public bool SetUserPreferenceIntegerValue(int preference, int value)
        {
            Preferences[preference] = value;
            return true;
        }
    }
}

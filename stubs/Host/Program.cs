// Stand-in for SolidWorks: the host that plays SolidWorks' part at the start. It makes the stand-in
// application, opens the saved sample assembly, and hands the application to the main window.
namespace Host
{
    using System;
    using System.Windows.Forms;
    using FlangeBox;
    using SolidWorks.Interop.sldworks;

    static class Program
    {
        [STAThread]
        static void Main()
        {
            string assembly = Sample.Write(AppDomain.CurrentDomain.BaseDirectory);
            SldWorks swApp = new SldWorks();
            int errors = 0, warnings = 0;
            swApp.OpenDoc6(assembly, 2, 1, "", ref errors, ref warnings);
            Application.EnableVisualStyles();
            MainForm form = new MainForm();
            form.sw.swApp = swApp;
            Application.Run(form);
        }
    }
}

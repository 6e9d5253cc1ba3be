// Stand-in for SolidWorks: the interop types that FlangeBox calls, and only their called members.
// SolidWorks itself cannot run here; SldWorks and SwDocument play its part.
namespace SolidWorks.Interop.sldworks
{
    public interface ISldWorks
    {
        bool Visible { get; set; }
        object ActiveDoc { get; }
        ModelDoc2 OpenDoc6(string fileName, int type, int options, string configuration, ref int errors, ref int warnings);
        object ActivateDoc(string title);
        object NewDocument(string templateName, int paperSize, double width, double height);
        void CloseDoc(string title);
        bool SetUserPreferenceStringValue(int preference, string value);
        bool SetUserPreferenceIntegerValue(int preference, int value);
    }

    public interface ModelDoc2
    {
        object ActiveView { get; }
        ModelDocExtension Extension { get; }
        int GetType();
        string GetTitle();
        string GetPathName();
        bool SetTitle2(string title);
        void SetFeatureManagerWidth(int width);
        void ShowNamedView2(string viewName, int viewId);
        void ViewZoomtofit2();
        bool SaveBMP(string fileName, int width, int height);
        DesignTable GetDesignTable();
        bool EditDelete();
        string[] GetConfigurationNames();
        bool DeleteConfiguration(string name);
        bool EditRebuild3();
        bool SaveAs(string fileName);
        object Parameter(string name);
        bool EditSuppress2();
        bool EditUnsuppress2();
        void ClearSelection2(bool all);
        Configuration GetActiveConfiguration();
        IEquationMgr GetEquationMgr();
        int GetFeatureCount();
        object FeatureByPositionReverse(int position);
        bool AddCustomInfo2(string name, int type, string value);
    }

    public interface ModelDocExtension
    {
        bool SelectByID2(string name, string type, double x, double y, double z, bool append, int mark, object callout, int selectOption);
    }

    public interface PartDoc
    {
        Feature FeatureByName(string name);
    }

    public interface AssemblyDoc
    {
        object GetBox(int options);
        bool AddComponent(string fileName, double x, double y, double z);
    }

    public interface ModelView
    {
        int FrameLeft { get; set; }
        int FrameTop { get; set; }
        int FrameWidth { get; set; }
        int FrameHeight { get; set; }
        int FrameState { get; set; }
    }

    public interface DesignTable
    {
        bool EditTable();
        bool SaveAsExcelFile(string fileName);
    }

    public interface Configuration
    {
        string Name { get; set; }
        CustomPropertyManager CustomPropertyManager { get; }
    }

    public interface CustomPropertyManager
    {
        int Add2(string name, int type, string value);
    }

    public interface IEquationMgr
    {
        int GetCount();
        int Delete(int index);
    }

    public interface Feature
    {
        string Name { get; set; }
        bool IsSuppressed();
        string GetTypeName2();
        bool SetSuppression(int state);
        int GetErrorCode();
    }

    public interface Dimension
    {
        int GetType();
        int SetSystemValue2(double value, int whichConfigurations);
    }
}

namespace SolidWorks.Interop.swconst
{
    /// <summary>
    /// Lists only none, part and assembly. SolidWorks also numbers drawings (3) and other document
    /// types.
    /// </summary>
    public enum swDocumentTypes_e { swDocNONE = 0, swDocPART = 1, swDocASSEMBLY = 2 }

    public enum swOpenDocOptions_e { swOpenDocOptions_Silent = 1 }

    /// <summary>
    /// Declares no members, unlike the SolidWorks enum, which names each string preference. Values
    /// here come only from casts such as (swUserPreferenceStringValue_e)7.
    /// </summary>
    public enum swUserPreferenceStringValue_e { }

    public enum swCustomInfoType_e { swCustomInfoText = 30 }
}

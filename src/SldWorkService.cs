/*
 * Wraps a SolidWorks COM session. ConnectSw finds, or else creates, the application object and
 * stores it in swApp, and the other methods act through it on the document held in swDoc. Many
 * methods first reset swDoc to the application's active document. SetParameter, ExistParameter,
 * Rebuild, RebuildAndZoom, DeleteEquation and AsmAddComponent instead use whatever document an
 * earlier open, activate, create or active-document call left there. CreateModel chains these
 * steps: it builds a document from a template, names it and its configuration, applies parameters
 * and properties, rebuilds, and then strips all equations.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Models;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;

namespace FlangeBox
{
    //Create or open SW COM
    class SldWorkService
    {
        /// <summary>
        /// Application proxy set by ConnectSw; it stays null when connecting fails, and the
        /// document methods reach SolidWorks only through it.
        /// </summary>
        public ISldWorks swApp;
        /// <summary>
        /// Target document for later calls; it is null until a method opens, activates, creates or
        /// reads the active document.
        /// </summary>
        private ModelDoc2 swDoc;
        /// <summary>
        /// Static, so the "could not open" message box appears at most once for the whole program
        /// run, however many instances call ConnectSw.
        /// </summary>
        private static bool balerted = false;
        //连接SW
        public void ConnectSw()
        {
            #region//注释
            // Marks that this call ran the search. After a failed Visible call it decides whether
            // to search again or give up.
            bool searched = false;
            // The loop runs at most twice: once with a proxy kept from an earlier call that fails,
            // and once with a fresh search.
            while (true)
            {
                if (swApp == null)
                {
                    searched = true;
                    Process[] swProcesses = null;

                    // Each time no SLDWORKS process is found, the user is asked to start it by
                    // hand. OK waits two seconds and looks again, and after the second miss the
                    // loop ends after its wait. Cancel stops checking at once.
                    for (int i = 0; i < 2; i++)
                    {
                        swProcesses = Process.GetProcessesByName("SLDWORKS");
                        if (swProcesses.Length == 0)
                        {
                            //提示手动打开SolidWorks
                            DialogResult resultOpenSw = MessageBox.Show(
                                "请手工打开SolidWorks，待完全打开后点击【确定】按钮继续！", "继续操作之前需要手工启动SolidWorks！",
                                MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2, MessageBoxOptions.DefaultDesktopOnly);
                            if (resultOpenSw == DialogResult.Cancel)
                            {
                                break;
                            }
                            Thread.Sleep(2000);
                        }
                        else
                        {
                            break;
                        }
                    }

                    // Running objects are looked up only while a process exists: first the plain
                    // ProgID, then the numbered ones, then SldWorks.ISldWorks. Every failed lookup
                    // is swallowed so that the next one is tried.
                    if (swProcesses.Length != 0)//已有可用sw进程
                    {
                        //尝试获取正在运行的 sw,没有sw就开一个
                        try
                        {
                            swApp = (ISldWorks)Marshal.GetActiveObject("SldWorks.Application");
                        }
                        catch  
                        {
                        }
                        if (swApp == null)
                        {
                            // Tries SldWorks.Application.18, .19 and so on through .29, stopping
                            // at the first that returns an object.
                            for (int i = 18; i < 30; i++)
                            {
                                try
                                {
                                    swApp = (ISldWorks)Marshal.GetActiveObject("SldWorks.Application." + i);
                                    if (swApp != null)
                                    {
                                        break;
                                    }
                                }
                                catch (Exception)
                                {

                                }
                            }
                        }
                        if (swApp == null)
                        {
                            try
                            {
                                swApp = (ISldWorks)Marshal.GetActiveObject("SldWorks.ISldWorks");
                            }
                            catch (Exception)
                            {

                            }
                        }
                    }

                    // Whether or not a process was seen, a last attempt creates an instance from
                    // the class id. A failure here is ignored and leaves swApp null.
                    if (swApp == null)
                    {
                        try
                        {
                            swApp = (SldWorks)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("B4875E89-91F6-4124-BB63-2539727E98FA")));
                        }
                        catch (Exception)
                        {

                        }
                    }


                    //还没有SW进程
                    if (swApp == null && !balerted && swProcesses.Length == 0)
                    {

                        // Reached only when nothing was found, no process was running and no
                        // earlier call has shown this message.
                        MessageBox.Show("打开SolidWorks失败！请首先打开SolidWorks！");

                        balerted = true;
                    }
                }
                // Failure does not throw; the method returns with swApp null, so callers must test
                // it before use.
                if (swApp == null)
                {
                    break;
                }
                try
                {
                    // Setting Visible is the first real call on the proxy. If it throws, the
                    // instance is discarded. An instance kept from an earlier call leads to one new
                    // search; one found by this call's search ends the method with swApp null, as
                    // the search would only find it again.
                    swApp.Visible = true;
                }
                catch (Exception)
                {
                    swApp = null;
                    if (searched) break;
                    continue;
                }
                // Visible succeeded, so the proxy is kept.
                break;

            }
            #endregion
        }
        //判断模型类型
        public int GetType(string modelPath)
        {
            // The extension is compared in upper case, so "box.sldprt" maps to the part type. A
            // path whose extension is neither part nor assembly, or that has none, maps to the
            // none type.
            if (Path.GetExtension(modelPath).ToUpper() == ".SLDPRT") return (int)swDocumentTypes_e.swDocPART;
            if (Path.GetExtension(modelPath).ToUpper() == ".SLDASM") return (int)swDocumentTypes_e.swDocASSEMBLY;
            return (int)swDocumentTypes_e.swDocNONE;
        }
        //open Doc
        public void OpenDoc(string modelPath, string configurationName)
        {
            int lDocType = GetType(modelPath);
            int errors = 0;
            int warnings = 0;
            // Opens silently in the named configuration. The error and warning codes are filled in
            // but not read here, and the returned document becomes swDoc as is.
            swDoc = swApp.OpenDoc6(modelPath, lDocType, (int)swOpenDocOptions_e.swOpenDocOptions_Silent, configurationName, ref errors, ref warnings);
        }
        //Activate Doc by path Title
        public void SetActivateDoc(string title)
        {
            // ActivateDoc looks documents up by title. A null result means no open document has
            // that title, and it is turned into an exception.
            swDoc = (ModelDoc2)swApp.ActivateDoc(title);
            if (swDoc == null)
            {
                throw new Exception(string.Format("未打开“{0}”会话", title));
            }
        }
        //Set UserPreferences
        public void SetUserPreference(swUserPreferenceStringValue_e value, string path)
        {
            swApp.SetUserPreferenceStringValue((int)value, path);
        }
        //Add component to Doc
        public void AsmAddComponent(string fileName)
        {
            // The current document must be an assembly; a cast of any other document fails here.
            AssemblyDoc swAssemblyDoc = (AssemblyDoc)swDoc;

            // GetBox returns six values, the minimum corner in indexes 0 to 2 and the maximum
            // corner in indexes 3 to 5.
            dynamic boxPoint = swAssemblyDoc.GetBox(2);

            // The component is placed from the box: x is 1.25 times the maximum x, y is half the
            // maximum y, and z is 1.25 times the minimum z. For a maximum of (0.2, 0.1, …) and a
            // minimum z of -0.04, it lands at (0.25, 0.05, -0.05).
            double xPos = boxPoint[3] * 1.25;
            double yPos = boxPoint[4] * 0.5;
            double zPos = boxPoint[2] * 1.25;

            swAssemblyDoc.AddComponent(fileName, xPos, yPos, zPos);
        }
        //Get Working Directory
        public string GetWorkingDir(out string asmTitle)
        {
            // Only a saved assembly succeeds. No active document, a non-assembly, or an assembly
            // with an empty path each throw. For example, a saved assembly at D:\p\box.SLDASM
            // returns D:\p.
            swDoc = (ModelDoc2)swApp.ActiveDoc;
            if (swDoc == null)
            {
                throw new Exception("您未打开模型。");
            }
            if (swDoc.GetType() == (int)swDocumentTypes_e.swDocASSEMBLY)
            {
                asmTitle = swDoc.GetTitle();
                string workDir = swDoc.GetPathName();
                if (workDir.Trim().Length > 0)
                {
                    return Path.GetDirectoryName(workDir);
                }
                else
                {
                    throw new Exception("您当前打开的装配体模型未保存。");
                }
            }
            else
            {
                throw new Exception("您当前打开的不是装配体模型。");
            }
        }
        //Create New Doc, but not open
        public void NewDocument(string tempPath, string title)
        {
            // The remaining size arguments are passed as 0. The title is set only on the new
            // in-memory document, and nothing is written to disk.
            swDoc = (ModelDoc2)swApp.NewDocument(tempPath, 0, 0, 0);
            swDoc.SetTitle2(title);
        }
        //CloseDoc
        public void CloseDoc()
        {
            // Closes whatever document is active, looked up by its title. With no active document,
            // GetTitle is called on null and throws.
            swDoc = (ModelDoc2)swApp.ActiveDoc;
            string title = swDoc.GetTitle();
            swApp.CloseDoc(title);
        }
        //set up background setting to white
        public void WhiteBackground()
        {
            swApp.SetUserPreferenceIntegerValue(305, 0);
            swApp.SetUserPreferenceIntegerValue(99, 16777215);
        }
        /// <summary>
        /// Moves the view frame to the top-left and makes it 15 units wider and 5 units taller than
        /// the requested image. It then sets the FeatureManager width to 0, using swDoc, which must
        /// already be set. A null view is ignored.
        /// </summary>
        private void SetModelViewSize(ModelView swModelView, int width, int height)
        {
            if (swModelView != null)
            {
                swModelView.FrameLeft = 0;
                swModelView.FrameTop = 0;
                swModelView.FrameWidth = width + 15;
                swModelView.FrameHeight = height + 5;
                swModelView.FrameState = 0;
                swDoc.SetFeatureManagerWidth(0);
            }
        }
        //SaveAs Image with file path   
        public bool SaveAsImage(string fileFullPath, int width, int height)
        {
            swDoc = (ModelDoc2)swApp.ActiveDoc;
            ModelView swModelView = swDoc.ActiveView as ModelView;
            // Resizes when either size is positive. With both sizes 0, the frame is left as is and
            // SaveBMP also receives 0 for both.
            if (width > 0 || height > 0)
            {
                SetModelViewSize(swModelView, width, height);
            }
            // The named view and the zoom to fit are applied before the bitmap is written, so the
            // image shows the fitted model in that view. SaveBMP's result is returned unchanged.
            swDoc.ShowNamedView2("*等轴测", 7);
            swDoc.ViewZoomtofit2();  //Zoom to Fit
            return swDoc.SaveBMP(fileFullPath, width, height);
        }
        //SaveAs DesignTable
        public void SaveAsDesignTable(string excelPath)
        {
            try
            {
                swDoc = (ModelDoc2)swApp.ActiveDoc;
                DesignTable swDesignTable = swDoc.GetDesignTable();
                // The table is opened for editing before SaveAsExcelFile is called. Any failure,
                // including a model with no design table and a file that was not saved, is
                // rethrown with the listed likely causes.
                swDesignTable.EditTable();
                bool saved = swDesignTable.SaveAsExcelFile(excelPath);
                if (!saved) throw new Exception("未能保存Excel文件");
            }
            catch (Exception e)
            {
                // Only the caught exception's message is carried into the new one, followed by the
                // likely causes.
                throw new Exception("获取设计表失败：" + e.Message + "\n可能原因有：\n\t1.sw未打开模型\n\t2.已经打开其他Excel表格");
            }
        }
        /// <summary>
        /// Deletes the feature selected by that design-table name, then calls DeleteConfiguration
        /// for each configuration name of the active document. None of these results are checked,
        /// so a configuration that is not removed stays without notice.
        /// </summary>
        public void DeleteDesignTableAndConfig()
        {
            swDoc = (ModelDoc2)swApp.ActiveDoc;
            swDoc.Extension.SelectByID2("系列零件设计表", "DESIGNTABLE", 0, 0, 0, false, 0, null, 0);
            swDoc.EditDelete();
            var lConfigNames = swDoc.GetConfigurationNames();
            foreach (string lConfigName in lConfigNames)
            {
                swDoc.DeleteConfiguration(lConfigName);
            }
        }
        //Rebuild Doc and Zoom to Fit
        public void RebuildAndZoom()
        {
            // Works on swDoc as the previous call left it, not on a freshly read active document.
            swDoc.EditRebuild3();
            swDoc.ShowNamedView2("等轴测", 7);
            swDoc.ViewZoomtofit2();  //Zoom to Fit
        }
        public void Rebuild()
        {
            swDoc.EditRebuild3();
        }
        //SaveAs Model
        public void SaveAs(string modelPath)
        {
            swDoc = (ModelDoc2)swApp.ActiveDoc;
            // A false result from SaveAs is raised as an exception instead of being returned.
            bool saveAs = swDoc.SaveAs(modelPath);
            if (!saveAs)
                throw new Exception("另存为模型失败。");

        }
        //Set parameters of model
        public void SetParameter(Parameter param)
        {
            Dimension dim;
            // A name starting with '$' controls suppression; the feature name is the text after
            // the first '@', so "$state@Boss1" targets Boss1. If there is no '@', IndexOf gives -1
            // and the whole name, '$' included, is used. An empty name fails on the index.
            if (param.Name[0] == '$')
            {
                string featureName = param.Name.Substring(param.Name.IndexOf('@') + 1);
                // swDoc must be a part, because the as-cast gives null for other document types.
                // ExistParameter performs the same lookup and throws a readable message when the
                // feature is missing.
                PartDoc swPartDoc = swDoc as PartDoc;
                //Suppress or UnSuppress
                Feature lfeature = swPartDoc.FeatureByName(featureName);
                // "U" (any case) or 解除压缩 unsuppresses, and "S" or 压缩 suppresses, each only when
                // the current state differs; any other value changes nothing. Folders change
                // through selection plus the edit command, and other features through
                // SetSuppression.
                if (param.Value.ToUpper() == "U" || param.Value == "解除压缩")
                {
                    if (lfeature.IsSuppressed())
                    {
                        if (lfeature.GetTypeName2() == "FtrFolder")
                        {
                            swDoc.Extension.SelectByID2(lfeature.Name, "FTRFOLDER", 0, 0, 0, false, 0, null, 0);
                            swDoc.EditUnsuppress2();
                            swDoc.ClearSelection2(true); //Clear any selections
                        }
                        else
                        {
                            lfeature.SetSuppression(2);
                        }

                    }
                }
                else if (param.Value.ToUpper() == "S" || param.Value == "压缩")
                {
                    if (!lfeature.IsSuppressed())
                    {
                        if (lfeature.GetTypeName2() == "FtrFolder")
                        {
                            swDoc.Extension.SelectByID2(lfeature.Name, "FTRFOLDER", 0, 0, 0, false, 0, null, 0);
                            swDoc.EditSuppress2();
                            swDoc.ClearSelection2(true); //Clear any selections
                        }
                        else
                        {
                            lfeature.SetSuppression(0);
                        }
                    }
                }
            }
            else
            {
                dim = (Dimension)swDoc.Parameter(param.Name);
                //Set the value of dimension
                if (dim != null && param.Value != "")
                {
                    // The dimension type picks the conversion. Types 0 and any unlisted type
                    // divide by 1000, so 25 becomes 0.025. Type 1 turns degrees into radians, so
                    // 90 becomes about 1.5708. Type 2 multiplies values under 1 by 1000 and then
                    // divides values of 1000 or more by 1000, so 0.5 becomes 500 and 1500 becomes
                    // 1.5.
                    int type = dim.GetType();
                    double lValue = Convert.ToDouble(param.Value);
                    if (type == 0)
                    {
                        lValue = lValue / 1000;
                    }
                    else if (type == 1)
                    {
                        lValue = lValue * Math.PI / 180;
                    }
                    else if (type == 2)
                    {
                        if (lValue < 1)
                        {
                            lValue = lValue * 1000;
                        }
                        if (lValue >= 1000)
                        {
                            lValue = lValue / 1000;
                        }
                    }
                    else
                    {
                        lValue = lValue / 1000;
                    }
                    dim.SetSystemValue2(lValue, 1);

                }
            }
        }
        //Create Model    
        public void CreateModel(string tempPath, string fileName, string configName, List<Parameter> listParam, List<Property> listProp, bool isConfigProp)
        {
            // Parameters are applied before the properties. The property helpers re-read swDoc
            // from the active document, so the rebuild and equation removal act on whichever
            // document is active at that point.
            swDoc = (ModelDoc2)swApp.NewDocument(tempPath, 0, 0, 0);
            swDoc.SetTitle2(fileName);
            Configuration con = swDoc.GetActiveConfiguration();
            con.Name = configName;
            foreach (var param in listParam)
            {
                this.SetParameter(param);
            }
            if (isConfigProp)
            {
                listProp.ForEach(delegate (Property prop) { this.AddCusProp(prop); });
            }
            else
            {
                listProp.ForEach(delegate (Property prop) { this.AddCustomInfo(prop); });
            }
            // The rebuild runs before the equations are deleted, so values the equations drive are
            // computed before the equations disappear.
            RebuildAndZoom();
            DeleteEquation();


        }
        //delete equation from model
        public void DeleteEquation()
        {
            try
            {
                IEquationMgr mgr = swDoc.GetEquationMgr();
                // Always deletes index 0 until the count reaches zero, because each delete shifts
                // the remaining equations down. Deleting by a rising index would skip entries.
                while (mgr.GetCount() > 0)
                {
                    mgr.Delete(0);
                }
            }
            catch (Exception e)
            {

                // Only the failure's stack trace text goes into the new message.
                throw new Exception("删除模型方程式过程中出现异常：" + e.StackTrace);
            }
        }
        //To determine whether a parameter is existent 
        public void ExistParameter(string dimName)
        {
            // Parses names the same way as SetParameter and throws for a missing feature or
            // dimension. It returns nothing on success.
            if (dimName[0] == '$')
            {
                // 抑制
                string featureName = dimName.Substring(dimName.IndexOf('@') + 1);
                PartDoc swPartDoc = swDoc as PartDoc;
                //Suppress or UnSuppress
                Feature lfeature = swPartDoc.FeatureByName(featureName);
                if (lfeature == null)
                    throw new Exception("不存在尺寸参数：" + dimName);
            }
            else
            {
                Dimension lDim = (Dimension)swDoc.Parameter(dimName);
                if (lDim == null)
                    throw new Exception("不存在尺寸参数：" + dimName);
            }
        }
        //Determine whether no feature of the model has an error
        public Boolean ModelHasNoErrors()
        {
            swDoc = (ModelDoc2)swApp.ActiveDoc;
            // Checks features by reverse position and stops at the first nonzero error code. A
            // model with no features counts as error-free.
            int featureNum = swDoc.GetFeatureCount();
            for (int i = 0; i < featureNum; i++)
            {
                Feature feature = (Feature)swDoc.FeatureByPositionReverse(i);
                if (feature.GetErrorCode() != 0)
                {
                    return false;
                }
            }
            return true;
        }
        //add model property into active config
        public void AddCusProp(Property prop)
        {
            swDoc = (ModelDoc2)swApp.ActiveDoc;
            Configuration lconfig = swDoc.GetActiveConfiguration();
            CustomPropertyManager lCustomPropertyManager = lconfig.CustomPropertyManager;
            // A null value is sent as an empty string. The result of Add2 is not checked, so how a
            // duplicate name is handled depends on Add2.
            lCustomPropertyManager.Add2(prop.Name, prop.Type, prop.Value ?? string.Empty);
        }
        //add model property to nothing config
        public void AddCustomInfo(Property prop)
        {
            swDoc = (ModelDoc2)swApp.ActiveDoc;
            // Same as AddCusProp, but the property is written at document level rather than on the
            // active configuration.
            swDoc.AddCustomInfo2(prop.Name, prop.Type, prop.Value ?? string.Empty);
        }

    }
}

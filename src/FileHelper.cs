/*
 * Static helpers for file and folder dialogs, plain-text append and read, and saving objects with
 * BinaryFormatter. Objects are saved either as plain binary or through a DES-encrypted stream.
 * Every dialog method returns null when the user cancels. Serialize/DeSerialize and
 * Serialize2/DeSerialize2 are pairs, so a file must be read by the partner of the method that
 * wrote it. Both readers install TypeBinder, so loading rejects any type name in the stream other
 * than T's or Version's.
 */
namespace FlangeBox {
    using System;
    using System.IO;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Security.Cryptography;
    using System.Text;
    using System.Windows.Forms;

    public static class FileHelper {
        /// <summary>
        /// Serialize2 and DeSerialize2 both pick eight key characters and eight IV characters from
        /// this pool by index. Eight ASCII characters give the 8 bytes DES needs, and changing the
        /// pool or the indices makes files already written unreadable.
        /// </summary>
        private static string abcStr = "buvcfgahopqidejwxrstyklmnz";
        #region 对话框
        /// <summary>
        /// 选择文件
        /// </summary>
        /// <returns>文件名</returns>
        public static string FilesSelectionBox(string fileType)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Title = "请选择文件";
            ofd.Filter = fileType;
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                return ofd.FileName;
            }
            return null;
        }

        /// <summary>
        /// Multi-select variant: it returns every chosen path, or null on cancel.
        /// </summary>
        public static string[] FilesSelectionBoxs(string fileType)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Multiselect = true;
            ofd.Title = "请选择文件";
            ofd.Filter = fileType;
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                return ofd.FileNames;
            }
            return null;
        }

        /// <summary>  
        /// 打开文件夹对话框  
        /// </summary>
        public static string OpenFolderDialog()
        {
            FolderBrowserDialog folder = new FolderBrowserDialog();
            folder.Description = "请选择文件夹";
            if (folder.ShowDialog() == DialogResult.Cancel) return null;
            else return folder.SelectedPath;
        }

        public static string OpenFolderDialog(string dir)
        {
            FolderBrowserDialog folder = new FolderBrowserDialog();
            folder.Description = "请选择文件夹";
            // Preselects dir so the dialog opens on that folder.
            folder.SelectedPath = dir;
            if (folder.ShowDialog() == DialogResult.Cancel) return null;
            else return folder.SelectedPath;
        }

        /// <summary>
        /// 保存文件对话框
        /// </summary>
        /// <param name="defDir">默认文件夹</param>
        /// <param name="defName">默认文件名</param>
        /// <param name="fileType"> 文件类型</param>
        public static string SaveFileDialog(string defDir, string defName, string fileType)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = fileType;
            // FilterIndex is 1-based, so the first entry of the filter string is selected.
            saveFileDialog.FilterIndex = 1;
            saveFileDialog.InitialDirectory = defDir;
            saveFileDialog.FileName = defName;
            if (saveFileDialog.ShowDialog() == DialogResult.OK) {
                return saveFileDialog.FileName;
            } else {
                return null;
            }
        }
        #endregion

        #region 文本
        /// <summary>
        /// txt文件可指定编码类型--追加
        /// </summary>
        /// <param name="path">路径</param>
        /// <param name="txt">内容</param>
        public static void WriteTxtAdd(string path, string txt)
        {
            // With append set to true, a missing file is created and an existing one is extended.
            // Each call adds one line terminated by a newline.
            StreamWriter sw = new StreamWriter(path, true);
            sw.WriteLine(txt);
            sw.Flush();
            sw.Close();
        }
        /// <summary>
        /// 读取txt
        /// </summary>
        public static string ReadTxt(string path)
        {
            FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
            // Decodes with Encoding.Default unless the file starts with a byte order mark, which
            // StreamReader detects and then uses instead.
            StreamReader sr = new StreamReader(fs, Encoding.Default);
            string txt = sr.ReadToEnd();
            sr.Close();
            fs.Close();
            return txt;
        }
        #endregion
        #region 序列化
        /// <summary>
        /// 序列化
        /// </summary>
        public static void Serialize<T>(string path, T obj)
        {
            // FileMode.Create replaces any existing file at path.
            using (FileStream fileStream = new FileStream(path, FileMode.Create)) {
                BinaryFormatter binaryFormatter = new BinaryFormatter();
                binaryFormatter.Serialize(fileStream, obj);
                fileStream.Close();
            }
        }

        /// <summary>
        /// 反序列化
        /// </summary>
        public static T DeSerialize<T>(string path)
        {
            using (FileStream fileStream = new FileStream(path, FileMode.Open)) {
                BinaryFormatter binaryFormatter = new BinaryFormatter();
                // Without the binder, the formatter would instantiate whatever types the file
                // names. With it, any type other than T or Version throws SerializationException.
                binaryFormatter.Binder = new TypeBinder<T>();
                T obj = (T)binaryFormatter.Deserialize(fileStream);
                fileStream.Close();
                return obj;
            }
        }

        public static void Serialize2<T>(string path, T obj) {
            using (FileStream fs = System.IO.File.Create(path)) {
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                //加密密钥
                des.Key = ASCIIEncoding.ASCII.GetBytes(abcStr[6].ToString()
                    + abcStr[0].ToString() + abcStr[17].ToString() + abcStr[10].ToString()
                    + abcStr[20].ToString() + abcStr[8].ToString() + abcStr[4].ToString()
                    + abcStr[12].ToString());
                //设置密钥向量
                des.IV = ASCIIEncoding.ASCII.GetBytes(abcStr[16].ToString()
                    + abcStr[10].ToString() + abcStr[7].ToString() + abcStr[1].ToString()
                    + abcStr[2].ToString() + abcStr[18].ToString() + abcStr[14].ToString()
                    + abcStr[21].ToString()); 
                // The CryptoStream encrypts and pads the final block only when it is closed. It
                // must therefore be closed before the file stream, or the last block never reaches
                // the file.
                CryptoStream cs = new CryptoStream(fs, des.CreateEncryptor(), CryptoStreamMode.Write);
                BinaryFormatter bFormat = new BinaryFormatter();
                //这里CryptoStream结构中定义的
                //只要对这个CryptoStream中的流写入的数据都会自动加密                      
                bFormat.Serialize(cs, obj);
                cs.Close();
                fs.Close();
            }
        }

        public static T DeSerialize2<T>(string path)
        {
            T obj;
            using (FileStream fs= System.IO.File.OpenRead(path)) {
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();

                //加密密钥
                des.Key = System.Text.ASCIIEncoding.ASCII.GetBytes(abcStr[6].ToString()
                    + abcStr[0].ToString() + abcStr[17].ToString() + abcStr[10].ToString()
                    + abcStr[20].ToString() + abcStr[8].ToString() + abcStr[4].ToString()
                    + abcStr[12].ToString());
                //设置密钥向量
                des.IV = System.Text.ASCIIEncoding.ASCII.GetBytes(abcStr[16].ToString()
                    + abcStr[10].ToString() + abcStr[7].ToString() + abcStr[1].ToString()
                    + abcStr[2].ToString() + abcStr[18].ToString() + abcStr[14].ToString()
                    + abcStr[21].ToString());

                // Decryption uses the same key and IV as Serialize2, so only files written by
                // Serialize2 decode here. Plain files written by Serialize do not.
                CryptoStream cs = new CryptoStream(fs, des.CreateDecryptor(), CryptoStreamMode.Read);
                BinaryFormatter bFormat = new BinaryFormatter();
                bFormat.Binder = new TypeBinder<T>();
                obj = (T)bFormat.Deserialize(cs);//直接从流里面读取数据并格式化成相应对象                    
                cs.Close();
                fs.Close();
            }
            return obj;
        }

        /// <summary>
        /// 反序列化只还原 T 及其序列化所带的 Version，文件中的其他类型一律拒绝
        /// </summary>
        private class TypeBinder<T> : SerializationBinder
        {
            /// <summary>
            /// Matching uses only the full type name and ignores assemblyName, so a stream written
            /// by a different assembly version still binds to the local T or Version.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                foreach (Type type in new[] { typeof(T), typeof(Version) }) {
                    if (type.FullName == typeName) return type;
                }
                throw new SerializationException("文件中有不允许的类型：" + typeName);
            }
        }
        #endregion
    }
}

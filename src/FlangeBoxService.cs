/*
 * Turns the selected DataGridView row into a Parameter list, searches a directory tree for folders
 * whose names contain a keyword, and fills a TreeView node from a folder tree. LoadDirAndFile
 * stores each entry's full path in the node's Tag, which CreateControl.NewButton later reads to
 * find image.png. Display names drop everything up to the first underscore.
 */
namespace FlangeBox {
    using System.Collections.Generic;
    using System.IO;
    using System.Windows.Forms;
    using Models;

    class FlangeBoxService {
        /// <summary>
        /// 解析datagridview
        /// </summary>
        public List<Parameter> GetParameterInfo(DataGridView dgv)
        {
            List<Parameter> paramList = new List<Parameter>();
            // Starts at column 1, so the first column is never included. There must be a selected
            // row or SelectedRows[0] throws, and a null cell value throws on ToString.
            for (int i = 1; i < dgv.ColumnCount; i++)
            {
                paramList.Add(new Parameter(dgv.Columns[i].Name, dgv.SelectedRows[0].Cells[i].Value.ToString()));
            }
            return paramList;
        }
        /// <summary>
        /// 模糊查询
        /// </summary>
        public void GetRetrievedDir(List<DirectoryInfo> listDir, DirectoryInfo startDir, string keyword)
        {
            // Walks depth-first and adds matches in pre-order. Contains is case-sensitive, and an
            // empty keyword matches every folder.
            foreach (var directory in startDir.GetDirectories())
            {
                if (directory.Name.Contains(keyword))
                    listDir.Add(directory);
                GetRetrievedDir(listDir, directory, keyword);
            }
        }

        /// <summary>
        /// 加载数据文件至treeview
        /// </summary>
        public void LoadDirAndFile(TreeNode node, DirectoryInfo dataDir)
        {
            //遍历第一级的子文件夹
            foreach (DirectoryInfo dir in dataDir.GetDirectories())
            {
                // IndexOf returns -1 when there is no underscore, so Substring(0) keeps the whole
                // name. "01_Flange" shows "Flange", and only the first prefix is removed: "01_a_b"
                // shows "a_b".
                TreeNode dirNode = new TreeNode(dir.Name.Substring(dir.Name.IndexOf('_') + 1));
                dirNode.Tag = dir.FullName;
                dirNode.ImageIndex = 0;
                node.Nodes.Add(dirNode);
                // Recursing before the file loop puts each folder's subfolders ahead of its .db
                // files among its children.
                LoadDirAndFile(dirNode, dir);
            }
            foreach (FileInfo file in dataDir.GetFiles("*.db"))
            {
                //获取文件名，没有 扩展名
                string fileName = Path.GetFileNameWithoutExtension(file.Name);

                TreeNode subNode = new TreeNode(fileName.Substring(fileName.IndexOf('_') + 1));
                subNode.Tag = file.FullName;
                subNode.ImageIndex = 1;
                //添加为当前子节点
                node.Nodes.Add(subNode);
            }
        }
    }
}

/*
 * Builds Windows Forms controls at runtime. It makes flat buttons that stand for tree nodes, and
 * context menus from parallel lists of captions and handlers. Each button takes its text and tag
 * from a node, shows an optional image.png found next to the node's path, and forwards MouseDown
 * to the caller's handler. The hover handlers turn its text blue while the pointer moves over it
 * and restore the system color when it leaves. Button names and tab indices come from one counter
 * per instance.
 */
namespace FlangeBox {
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;

    /// <summary>
    /// 创建控件类
    /// </summary>
    public class CreateControl {
        /// <summary>
        /// Counter shared by every NewButton call on this instance. It is pre-incremented before
        /// use, so the first button is numbered 2.
        /// </summary>
        int buttonIndex;

        public CreateControl() {
            buttonIndex = 1;
        }

        /// <summary>
        /// 创建按钮控件
        /// </summary>
        public void NewButton(ScrollableControl container, Point location, Size size, TreeNode node, MouseEventHandler click)
        {
            Button button = new Button();
            button.TextAlign = ContentAlignment.TopLeft;
            button.Font = new Font("微软雅黑", 12F, FontStyle.Regular, GraphicsUnit.Point, 134);
            button.FlatStyle = FlatStyle.Flat;
            button.Location = location;
            // The increment happens here, before TabIndex reads the counter, so name and tab order
            // agree: with the counter at 1 the button becomes "button2" with TabIndex 2.
            button.Name = "button" + ++buttonIndex;
            button.Size = size;          
            button.TabIndex = buttonIndex;
            string imagePath = null;
            //父目录下加载image作为目录按钮
            if (node.Nodes.Count == 0)
            {
                // A leaf node's Tag is treated as a file path, so the image is looked up in the
                // folder that contains it: a Tag of "D:\data\a.db" gives "D:\data\image.png". A
                // node with children uses its own Tag as the folder.
                imagePath = Path.GetDirectoryName(node.Tag.ToString()) + @"\image.png";
            }
            else
            {
                imagePath = node.Tag.ToString() + @"\image.png";
            }
            if (File.Exists(imagePath))
            {
                FileStream fileStream = new FileStream(imagePath, FileMode.Open, FileAccess.Read);
                //复制一份，关闭文件流后图片仍可绘制
                Image image;
                using (Image source = Image.FromStream(fileStream)) image = new Bitmap(source);
                fileStream.Close();
                button.Image = image;
            }
            button.Text = node.Text;
            // Copying the Tag lets the MouseDown handler recover the node's path from the sender
            // button.
            button.Tag = node.Tag;
            button.UseVisualStyleBackColor = true;
            // The caller's handler is attached to MouseDown, not Click, so it runs for any mouse
            // button and before the button is released.
            button.MouseDown += click;
            button.MouseMove += new MouseEventHandler(Button_MouseMove);
            button.MouseLeave += new EventHandler(Button_MouseLeave);
            container.Controls.Add(button);
        }

        private void Button_MouseLeave(object sender, EventArgs e)
        {
            (sender as Button).ForeColor = SystemColors.ControlText;
        }

        private void Button_MouseMove(object sender, MouseEventArgs e)
        {
            (sender as Button).ForeColor = Color.Blue;
        }

        /// <summary>
        /// Captions and handlers are paired by index, so text[i] gets click[i]. If click has fewer
        /// entries than text, the indexer throws ArgumentOutOfRangeException. Item names are built
        /// from captions, so duplicate captions give duplicate names.
        /// </summary>
        public static ContextMenuStrip NewContextMenuStrip(List<string> text, List<EventHandler> click) {
            ContextMenuStrip menu = new ContextMenuStrip();
            menu.Size = new Size(153, 48);
            for (int i = 0; i < text.Count; i++) {
                ToolStripMenuItem item = new ToolStripMenuItem();
                menu.Items.AddRange(new ToolStripItem[] { item });
                item.Name = text[i] + "ToolStripMenuItem";
                item.Size = new Size(152, 22);
                item.Text = text[i];
                item.Click += click[i];
            }
            return menu;
        }
    }
}

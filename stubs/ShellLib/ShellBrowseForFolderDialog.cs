// Stand-in for the ShellLib library's browse dialog, written from the calls that Form1 makes: a
// modal window with a tree rooted at the drives, whose nodes open to folders and files.
using System;
using System.IO;
using System.Windows.Forms;

namespace ShellLib
{
    public class ShellApi
    {
        public enum CSIDL
        {
            CSIDL_DRIVES = 0x0011
        }
    }

    public class ShellBrowseForFolderDialog
    {
        public enum RootTypeOptions
        {
            BySpecialFolder
        }

        [Flags]
        public enum BrowseInfoFlag
        {
            BIF_NONEWFOLDERBUTTON = 0x0200
        }

        public IntPtr hwndOwner;
        public RootTypeOptions RootType;
        public BrowseInfoFlag DetailsFlags;
        public ShellApi.CSIDL RootSpecialFolder;
        public string Title = "";
        public string FullName = "";

        public void ShowDialog()
        {
            FullName = "";

            Form dialog = new Form();
            dialog.Text = Title;
            dialog.ClientSize = new System.Drawing.Size(320, 360);
            dialog.StartPosition = FormStartPosition.CenterParent;
            dialog.MinimizeBox = false;
            dialog.MaximizeBox = false;
            dialog.ShowInTaskbar = false;

            TreeView tree = new TreeView();
            tree.SetBounds(10, 10, 300, 305);
            tree.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tree.BeforeExpand += new TreeViewCancelEventHandler(tree_BeforeExpand);
            foreach (string drive in Directory.GetLogicalDrives())
                tree.Nodes.Add(NewNode(drive, drive, true));

            Button btnOK = new Button();
            btnOK.Text = "OK";
            btnOK.DialogResult = DialogResult.OK;
            btnOK.SetBounds(154, 325, 75, 23);
            btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnOK.Click += delegate
            {
                if (tree.SelectedNode != null)
                    FullName = (string)tree.SelectedNode.Tag;
            };

            Button btnCancel = new Button();
            btnCancel.Text = "Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.SetBounds(235, 325, 75, 23);
            btnCancel.Anchor = btnOK.Anchor;

            dialog.Controls.AddRange(new Control[] { tree, btnOK, btnCancel });
            dialog.AcceptButton = btnOK;
            dialog.CancelButton = btnCancel;

            dialog.ShowDialog(Control.FromHandle(hwndOwner));
            dialog.Dispose();
        }

        private static TreeNode NewNode(string text, string path, bool isFolder)
        {
            TreeNode node = new TreeNode(text);
            node.Tag = path;
            // A folder gets an empty child so that it can be opened; its content is read then.
            if (isFolder)
                node.Nodes.Add("");
            return node;
        }

        private void tree_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            string path = (string)e.Node.Tag;
            e.Node.Nodes.Clear();
            try
            {
                foreach (string folder in Directory.GetDirectories(path))
                    e.Node.Nodes.Add(NewNode(Path.GetFileName(folder), folder, true));
                foreach (string file in Directory.GetFiles(path))
                    e.Node.Nodes.Add(NewNode(Path.GetFileName(file), file, false));
            }
            catch (Exception)
            {
            }
        }
    }
}

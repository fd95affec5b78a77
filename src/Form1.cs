/*
 * Lets an administrator take ownership of a file or folder and later put back its original owner
 * and access rules, either from the window or from a path given on the command line. Before a
 * take, the target's security descriptor is copied onto an empty file or folder created under
 * CSD.IniFileDir, and the settings file's "storage" section maps the target path to that copy; a
 * restore reads the copy back onto the target, deletes it and clears the entry. Form1_Load enables
 * four privileges, then either handles a command-line argument (take or restore for one path, or
 * an uninstall sweep) and exits, or builds the language selector and command-link buttons and
 * starts a background update check. FillGrid rebuilds the restore list in grid1 from the storage
 * section after each change, and the language choice is kept in the settings file and mirrored
 * into the Explorer context-menu captions.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Resources;
using System.Globalization;
using System.Threading;
using ShellLib;
using System.Net;
using Microsoft.Win32;
using WindowsShell;
using System.Diagnostics;

namespace TakeOwnershipEx
{
	public partial class Form1 : Form
	{
        /// <summary>
        /// Builds the restore list from the storage section: each entry is split at '=' and only
        /// the part before it, the target path, is kept, both as the full path and as its bare
        /// name. For an entry C:\data\a.txt=&lt;storage path&gt; the row is FileName "a.txt",
        /// FullPath "C:\data\a.txt". The storage path is not carried in the table; btnUndo_Click
        /// looks it up again by the full path.
        /// </summary>
        private System.Data.DataTable SampleDataTable()
        {
            DataTable MyTable = new DataTable("MyDataTable");

            DataColumn FileName = new DataColumn("FileName");
            MyTable.Columns.Add(FileName);

            DataColumn FullPath = new DataColumn("FullPath");
            MyTable.Columns.Add(FullPath);

            DataRow aRow;

            string[] ItemsInSection = CSD.oIniFile.GetKeys("storage");

            foreach (string rtKey in ItemsInSection)
            {
                string[] values = rtKey.Split('=');
                string cFileName = values[0];

                aRow = MyTable.NewRow();
                aRow["FileName"] = System.IO.Path.GetFileName(cFileName);
                aRow["FullPath"] = cFileName;
                MyTable.Rows.Add(aRow);
            }
            return MyTable;
        }

        /// <summary>
        /// Rebuilds grid1 from the settings file and decides whether the restore button is usable:
        /// it is enabled only when the first storage entry is non-empty, and otherwise the grid is
        /// left unbound. grid1 already holds the designer column clnSelect at index 0, so the two
        /// bound columns land at indexes 1 and 2, which the header and read-only settings below
        /// rely on. Captions are reread from rmControls on each call, so they follow the current UI
        /// culture.
        /// </summary>
        private void FillGrid()
        {
            // Unbinding first drops the old rows, so a list that has become empty is not left on
            // screen.
            grid1.DataSource = null;
            string[] rtKeys = CSD.oIniFile.GetKeys("storage");

            if (rtKeys.Length >= 1 && rtKeys[0].Length > 0)
                btnRestoreOwnership.Enabled = true;
            else
                btnRestoreOwnership.Enabled = false;

            if (btnRestoreOwnership.Enabled)
            {
                grid1.DataSource = SampleDataTable();
                grid1.Columns[1].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
                grid1.Columns[2].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;

                grid1.Columns[0].HeaderText = rmControls.GetString("clnSelect");
                grid1.Columns[1].HeaderText = rmControls.GetString("clnFileName");
                grid1.Columns[2].HeaderText = rmControls.GetString("clnFilePath");
                btnUndo.Text = rmControls.GetString("btnUndo");
                btnCancel.Text = rmControls.GetString("btnCancel");
                // Only the checkbox column stays editable, so a user can tick rows but cannot
                // change the paths that btnUndo_Click restores.
                grid1.Columns[1].ReadOnly = true;
                grid1.Columns[2].ReadOnly = true;
            }
        }

		/// <summary>
		/// The two command-link buttons and the language label are created here rather than in the
		/// designer, and Form1_Load places them on panel1.
		/// </summary>
		CommadLinkButton btnTakeOwnership = new CommadLinkButton();
        CommadLinkButton btnRestoreOwnership = new CommadLinkButton();

        Label lblLanguage = new Label();

        /// <summary>
        /// Combo index 0 selects en-US and index 1 selects ru-RU.
        /// </summary>
        CultureInfo EnCultureControls = new CultureInfo("en-US");
        CultureInfo RuCultureControls = new CultureInfo("ru-RU");

        /// <summary>
        /// Both managers read resources embedded in this assembly; GetString without a culture uses
        /// the thread's current UI culture, which is why the culture is switched before any text is
        /// reread.
        /// </summary>
        ResourceManager rmControls = new ResourceManager("TakeOwnershipEx.controls", System.Reflection.Assembly.GetExecutingAssembly());
        ResourceManager rmMessages = new ResourceManager("TakeOwnershipEx.messages", System.Reflection.Assembly.GetExecutingAssembly());

        /// <summary>
        /// Set while Form1_Load picks the initial language, so the SelectedIndexChanged that this
        /// fires does not write the language back to the settings file.
        /// </summary>
        private bool loading;
        private ComboBox cmbLang;

        public Form1()
        {
            InitializeComponent();
            // The title is also the caption of every message box the form shows.
            this.Text = Application.ProductName + " "+ Application.ProductVersion;
			
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            try
            {
                // The settings file is opened first because both the command-line path and the
                // window read its storage and language sections.
                CSD.InitializeIniFile();

                if (!Privileges.EnablePrivilege("SeTakeOwnershipPrivilege", false))
                    throw new Exception("Failed to get SeTakeOwnershipPrivilege");

                if (!Privileges.EnablePrivilege("SeSecurityPrivilege", false))
                    throw new Exception("Failed to get SeSecurityPrivilege");

                if (!Privileges.EnablePrivilege("SeRestorePrivilege", false))
                    throw new Exception("Failed to get SeRestorePrivilege");

                if (!Privileges.EnablePrivilege("SeBackupPrivilege", false))
                    throw new Exception("Failed to get SeBackupPrivilege");

            }
            catch (Exception E)
            {
                MessageBox.Show(E.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Exit only posts a quit message, so Load must return here itself.
                System.Windows.Forms.Application.Exit();
                return;
            }

           // Element 0 is the program itself, so a length above 1 means at least one argument.
           // With an argument the form acts as a one-shot command: it processes the path, reports
           // the result in a message box and exits without building the window.
           string [] commandLineArg =  System.Environment.GetCommandLineArgs();
           if (commandLineArg.Length > 1)
           {
			    // Only the first argument is used, lowercased, and that same lowercased string is
			    // the key looked up in the storage section.
			    string cFileName = commandLineArg[1].ToLower();
                
                // Uninstall puts every stored target back from its backup, then removes the
                // settings file and its folder; any failure stops the loop and is ignored so
                // uninstallation is not blocked. An existing path that holds the word is processed
                // as a path.
                if(cFileName.Contains("uninstall") && !File.Exists(cFileName) && !Directory.Exists(cFileName))
                {
                    try
                    {

                        // Each entry is split at '='; an entry without a value part is skipped.
                        string[] ItemsInSection = CSD.oIniFile.GetKeys("storage");

                        foreach (string ss in ItemsInSection)
                        {
                            string cLeftFile = "";
                            string cRightStorage = "";
                            string[] values = ss.Split('=');

                            if (values.Length > 1)
                            {
                                cLeftFile = values[0];
                                cRightStorage = values[1];

                                // As in RestoreOwnership, the branch is chosen by whether the
                                // storage path is a folder.
                                bool isDir = Directory.Exists(cRightStorage);
                                if (!isDir)
                                {

                                    if (File.Exists(cRightStorage))
                                    {
                                        FileInfo fileInfo = new FileInfo(cRightStorage);
                                        FileSecurity fileSec = fileInfo.GetAccessControl();
                                        fileSec.SetAccessRuleProtection(true, true);
                                        IdentityReference owner = fileSec.GetOwner(typeof(NTAccount));

                                        FileInfo leftFile = new FileInfo(cLeftFile);
                                        leftFile.SetAccessControl(fileSec);
                                        fileSec.SetOwner(owner);
                                        leftFile.SetAccessControl(fileSec);
                                        File.Delete(cRightStorage);
                                        // The file branch clears its storage entry here; folder
                                        // entries go when the settings file itself is deleted
                                        // after the loop.
                                        CSD.oIniFile.IniWriteValue("storage", cLeftFile, null);
                                    }
                                }
                                else
                                {
                                    if (Directory.Exists(cRightStorage))
                                    {
                                        DirectoryInfo fileInfo = new DirectoryInfo(cRightStorage);
                                        DirectorySecurity fileSec = fileInfo.GetAccessControl();
                                        fileSec.SetAccessRuleProtection(true, true);
                                        IdentityReference owner = fileSec.GetOwner(typeof(NTAccount));

                                        DirectoryInfo leftFile = new DirectoryInfo(cLeftFile);
                                        leftFile.SetAccessControl(fileSec);
                                        fileSec.SetOwner(owner);
                                        leftFile.SetAccessControl(fileSec);
                                        Directory.Delete(cRightStorage);
                                    }

                                }


                            }
                        }


                        // The recursive delete also removes any backup copies still left in that
                        // folder.
                        File.Delete(CSD.IniFileName);
                        Directory.Delete(CSD.IniFileDir, true);
                    }
                    catch { }
                }

                else if (File.Exists(cFileName) | Directory.Exists(cFileName))
                {
                    // A stored entry means the path was taken before, so the same command toggles:
                    // a known path is restored, an unknown one is taken.
                    string cRightStorage = CSD.oIniFile.IniReadValue("storage", cFileName);
                    string ErrorMessage ="";
                    if (cRightStorage.Length > 0)
                    {
                        if (RestoreOwnership(cFileName, cRightStorage, ref ErrorMessage))
                            MessageBox.Show(rmMessages.GetString("RestoredOwnership"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        else
                            MessageBox.Show(ErrorMessage, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                    {

                        if (TakeOwnership(cFileName, ref ErrorMessage))
                            MessageBox.Show(rmMessages.GetString("TakedOwnership"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        else
                            MessageBox.Show(ErrorMessage, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);

                    }

                }
                else
                    MessageBox.Show("Invalid command line:" + cFileName);

                Application.Exit();
                return;
            }

			// The saved value is "1" for Russian; any other value starts in English.
			string lang = CSD.oIniFile.IniReadValue("Language", "Current");

            loading = true;

            cmbLang = new ComboBox();
            cmbLang.Parent = this.panel1;
            cmbLang.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
            cmbLang.Size = new Size(130, 21);
            // Placed at panel1's lower right with a 10-pixel right margin and a 5-pixel bottom
            // margin; the Bottom|Right anchor keeps it there on resize. With a panel 400 pixels
            // wide the combo's left edge is 400 - 10 - 130 = 260.
            cmbLang.Location = new Point(panel1.Width - 10 - cmbLang.Width, panel1.Height - cmbLang.Height - 5);
            cmbLang.Items.Add("English");
            cmbLang.Items.Add("Russian");
            cmbLang.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbLang.SelectedIndexChanged += new System.EventHandler(this.cmbLang_SelectedIndexChanged);
			cmbLang.Visible = true;

            // Setting SelectedIndex fires cmbLang_SelectedIndexChanged, which applies the culture
            // again, sets the button texts and writes the context-menu captions; loading keeps it
            // from saving the value.
            if (lang.Equals("1"))
            {
                Thread.CurrentThread.CurrentUICulture = RuCultureControls;
                cmbLang.SelectedIndex = 1;
            }
            else
            {
                Thread.CurrentThread.CurrentUICulture = EnCultureControls;
                cmbLang.SelectedIndex = 0;
            }

            loading = false;

            lblLanguage.Parent = this.panel1;
            lblLanguage.Text = rmControls.GetString("Language");
            lblLanguage.AutoSize = true;
            // Positioned from its own width so that its right edge ends 10 pixels left of the
            // combo.
            lblLanguage.Location = new Point(cmbLang.Left-10-lblLanguage.Width, cmbLang.Top+5);
            lblLanguage.Anchor = cmbLang.Anchor;

            btnTakeOwnership.Text = rmControls.GetString("btnTakeOwnership");
            btnTakeOwnership.Parent = this.panel1;
            // Both buttons span panel1 minus 10-pixel margins on each side and are 80 pixels high;
            // stacked at y 15 and y 105, they leave a 10-pixel gap.
            btnTakeOwnership.Location = new Point(10, 15);
            btnTakeOwnership.Width = panel1.Width - 20;
            btnTakeOwnership.Height = 80;
            btnTakeOwnership.NoteText = rmControls.GetString("btnTakeOwnership_Note");
			btnTakeOwnership.Click+=new System.EventHandler(this.btnTakeOwnership_Click);

            // Starts disabled; FillGrid enables it only when the storage section has entries.
            btnRestoreOwnership.Enabled = false;
            btnRestoreOwnership.Text = rmControls.GetString("btnRestoreOwnership");
            btnRestoreOwnership.Parent = this.panel1;
            btnRestoreOwnership.Location = new Point(10, 105);
            btnRestoreOwnership.Width = panel1.Width - 20;
            btnRestoreOwnership.Height = 80;
            btnRestoreOwnership.NoteText = rmControls.GetString("btnRestoreOwnership_Note");
            btnRestoreOwnership.Click += new System.EventHandler(this.btnRestoreOwnership_Click);

            FillGrid();

            // The update check runs on its own thread so the download does not hold up the window;
            // it reaches the UI only through Invoke.
            Thread thrd = new Thread(CheckUpdates);
            thrd.Start();
           

        }

        /// <summary>
        /// Switches this thread's UI culture, rereads the panel1 captions and rewrites the
        /// context-menu captions under HKEY_CLASSES_ROOT for files (*) and folders (Folder), so the
        /// menu matches the chosen language. Grid headers are not touched here; they follow the new
        /// culture the next time FillGrid runs.
        /// </summary>
        private void cmbLang_SelectedIndexChanged(object sender, EventArgs e)
        {
            if(!loading)
                CSD.oIniFile.IniWriteValue("Language", "Current", cmbLang.SelectedIndex.ToString());

            if (cmbLang.SelectedIndex == 1)
                Thread.CurrentThread.CurrentUICulture = RuCultureControls;
            else
                Thread.CurrentThread.CurrentUICulture = EnCultureControls;

            btnTakeOwnership.Text = rmControls.GetString("btnTakeOwnership");
            btnTakeOwnership.NoteText = rmControls.GetString("btnTakeOwnership_Note");
            btnRestoreOwnership.Text = rmControls.GetString("btnRestoreOwnership");
            btnRestoreOwnership.NoteText = rmControls.GetString("btnRestoreOwnership_Note");
            lblLanguage.Text = rmControls.GetString("Language");

            try
            {
                // Only the default value, the menu caption, is written here, and any failure in
                // these registry writes is ignored.
                RegistryKey reg = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey("*\\shell\\TakeOwnerShipEx");
                reg.SetValue("", rmControls.GetString("ContextMenu"));
                reg.Close();

                reg = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey("Folder\\shell\\TakeOwnerShipEx");
                reg.SetValue("", rmControls.GetString("ContextMenu"));
                reg.Close();
            }
            catch { }
        }

		/// <summary>
		/// Lets the user pick a path in the shell browse dialog rooted at the Computer folder, with
		/// the new-folder button turned off, then takes ownership of it. The restore list is
		/// refreshed afterwards so the restore button becomes usable.
		/// </summary>
		private void btnTakeOwnership_Click(object sender, EventArgs e)
		{
            ShellBrowseForFolderDialog drives = new ShellBrowseForFolderDialog();
			
			drives.hwndOwner = Handle;
			drives.RootType = ShellBrowseForFolderDialog.RootTypeOptions.BySpecialFolder;
			drives.DetailsFlags = (drives.DetailsFlags | ShellBrowseForFolderDialog.BrowseInfoFlag.BIF_NONEWFOLDERBUTTON);
			drives.RootSpecialFolder = ShellApi.CSIDL.CSIDL_DRIVES;
            drives.Title = rmMessages.GetString("SelectFileOrFoler");
			drives.ShowDialog();

			string cFileName = drives.FullName;
            // An empty path ends the handler with no message.
            if (cFileName.Length == 0) 
                return;

			string ErrorMessage = "";

			if (TakeOwnership(cFileName, ref ErrorMessage))
				MessageBox.Show(rmMessages.GetString("TakedOwnership"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			else
                MessageBox.Show(ErrorMessage, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);

            FillGrid();
            
		}

        /// <summary>
        /// Records the target's current security, then gives the target a new owner and an added
        /// access rule. The current descriptor is read from the target and used as the descriptor
        /// of a new empty file or folder with a random name in CSD.IniFileDir; that object is the
        /// only record of the original owner and rules. Then CSD.AdmAccount becomes owner and
        /// CSD.fsRule is added. Returns false with ErrorMessage set on failure; the storage entry
        /// is written only after every step got through.
        /// </summary>
        private bool TakeOwnership(string cFileName, ref string ErrorMessage)
        {
            bool Success = true;

            try
            {
               
                bool isFile = File.Exists(cFileName);
                bool isDir = Directory.Exists(cFileName);
                if (!isFile && !isDir)
                {
                    // A missing target returns at once with the localized message, before the
                    // settings are read.
                    ErrorMessage = rmMessages.GetString("TargetNotExists");
                    return false;
                }

                string cRightStorage = CSD.oIniFile.IniReadValue("storage", cFileName);
                // A target counts as already processed only while its backup, a file or a folder,
                // still exists; an entry whose backup was deleted is overwritten by a fresh take.
                if (cRightStorage.Length > 0 && (File.Exists(cRightStorage) || Directory.Exists(cRightStorage)))
                    throw new Exception(string.Format(rmMessages.GetString("AlreadyProcessed"), cFileName));

                if (!isDir)
                {

                    FileSecurity fileSec = File.GetAccessControl(cFileName);

                    if (fileSec == null)
                        throw new Exception("File " + cFileName + " not found");

                    // Path.GetRandomFileName gives a random name, so each backup gets its own
                    // object.
                    cRightStorage = CSD.IniFileDir + "\\" + Path.GetRandomFileName();
                    // The backup file is created with the target's descriptor and closed at once;
                    // it holds no data, only that security.
                    FileStream File1 = System.IO.File.Create(cRightStorage, 1, FileOptions.None, fileSec);
                    File1.Close();
                    File1.Dispose();
                    // The owner is written in its own call before the rule is added, so the second
                    // write adds the rule with the new owner already in place.
                    fileSec.SetOwner(CSD.AdmAccount);
                    File.SetAccessControl(cFileName, fileSec);
                    fileSec.AddAccessRule(CSD.fsRule);
                    File.SetAccessControl(cFileName, fileSec);
                }
                else
                {

                    DirectorySecurity fileSec = Directory.GetAccessControl(cFileName);

                    if (fileSec == null)
                        throw new Exception("File " + cFileName + " not found");

                    cRightStorage = CSD.IniFileDir + "\\" + Path.GetRandomFileName();
                    // For a folder the backup is an empty folder created with the target's
                    // descriptor.
                    Directory.CreateDirectory(cRightStorage, fileSec);
                    fileSec.SetOwner(CSD.AdmAccount);
                    Directory.SetAccessControl(cFileName, fileSec);
                    fileSec.AddAccessRule(CSD.fsRule);
                    Directory.SetAccessControl(cFileName, fileSec);
                }

                // The storage key is the path exactly as passed in; command-line paths are
                // lowercased first, and keys match without regard to case, so a mixed-case path
                // taken from the window is still found when the context menu asks to restore it.
                CSD.oIniFile.IniWriteValue("storage", cFileName, cRightStorage);

            }
            catch (Exception err)
            {
                ErrorMessage = err.Message;
                Success = false;
            }


            return Success;

        }

        /// <summary>
        /// Shows the restore panel in place of panel1; the grid is refilled first so it shows the
        /// current storage entries.
        /// </summary>
        private void btnRestoreOwnership_Click(object sender, EventArgs e)
        {
            panel2.Visible = true;
            FillGrid();
            panel1.Visible = false;
        }

        /// <summary>
        /// Returns to the main panel without changing any entry.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            panel2.Visible = false;
            panel1.Visible = true;
        }

        /// <summary>
        /// Restores every ticked row in turn and carries on after a failure. A checkbox that was
        /// never touched holds null and counts as not ticked. ErrorMessage keeps only the last
        /// RestoreOwnership failure; exceptions thrown outside it, such as while reading the row's
        /// path, are shown on the spot. On any failure the panel stays open with a refreshed grid,
        /// so restored rows disappear and failed ones remain to retry.
        /// </summary>
        private void btnUndo_Click(object sender, EventArgs e)
        {
            bool isItemSelected = false;
            bool isError = false;
            string ErrorMessage = "";

            foreach (DataGridViewRow Row in grid1.Rows)
            {
                if (Row.Cells["clnSelect"].Value != null)
                {
                    if ((bool)Row.Cells["clnSelect"].Value)
                    {
                        isItemSelected = true;

                        try
                        {
                            // Column 2 is the bound FullPath; the storage path is read again from
                            // the settings file by that key, not from the grid.
                            string cLeftFile = Row.Cells[2].Value.ToString();
                            string cRightStorage = CSD.oIniFile.IniReadValue("storage", cLeftFile);

                            if (!RestoreOwnership(cLeftFile, cRightStorage, ref ErrorMessage))
                                isError = true;
                        }
                        catch (Exception err)
                        {
                            MessageBox.Show(err.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            isError = true;
                        }
                    }

                }

            }

            if (!isItemSelected)
            {
                MessageBox.Show(rmMessages.GetString("NothingSelected"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (isError)
            {

                MessageBox.Show(ErrorMessage, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                FillGrid();
                return;
            }

            MessageBox.Show(rmMessages.GetString("RestoredOwnership"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            // On full success the form goes back to panel1 through the cancel handler before the
            // list is refreshed.
            btnCancel_Click(sender, e);

            FillGrid();
        }

        /// <summary>
        /// Puts the security held by the backup object at cRightStorage back onto cFileName, then
        /// deletes the backup and clears the storage entry. A backup missing on disk raises the
        /// localized BackupNotFound message with the target path. Returns false with ErrorMessage
        /// set on any failure; the entry is cleared only after the target was rewritten and the
        /// backup deleted, so a failure leaves it in place for another try.
        /// </summary>
        private bool RestoreOwnership(string cFileName, string cRightStorage, ref string ErrorMessage)
        {
            bool Success = true;
            try
            {
                // The storage path, not the target, decides the branch: a directory at the storage
                // path means the target is a folder, anything else is handled as a file.
                bool isFile = !Directory.Exists(cRightStorage);
                if (isFile)
                {
                    if (!File.Exists(cRightStorage))
                        throw new Exception(string.Format(rmMessages.GetString("BackupNotFound"), cFileName));

                    FileInfo fileInfo = new FileInfo(cRightStorage);
                    FileSecurity fileSec = fileInfo.GetAccessControl();
                    // Protecting the rule set, with inherited entries kept as explicit ones, stops
                    // the target from taking entries from its parent, so it keeps the rules
                    // captured in the backup.
                    fileSec.SetAccessRuleProtection(true, true);
                    IdentityReference owner = fileSec.GetOwner(typeof(NTAccount));

                    FileInfo leftFile = new FileInfo(cFileName);
                    // A descriptor read from disk is written back only in the sections marked as
                    // changed. The first write therefore carries the protected rules, and the
                    // owner from the backup goes in with the second write, after SetOwner marks it
                    // changed.
                    leftFile.SetAccessControl(fileSec);
                    fileSec.SetOwner(owner);
                    leftFile.SetAccessControl(fileSec);
                    File.Delete(cRightStorage);
                }
                else
                {
                    if (!Directory.Exists(cRightStorage))
                        throw new Exception(string.Format(rmMessages.GetString("BackupNotFound"), cFileName));

                    DirectoryInfo fileInfo = new DirectoryInfo(cRightStorage);
                    DirectorySecurity fileSec = fileInfo.GetAccessControl();
                    fileSec.SetAccessRuleProtection(true, true);
                    IdentityReference owner = fileSec.GetOwner(typeof(NTAccount));


                    DirectoryInfo leftFile = new DirectoryInfo(cFileName);
                    leftFile.SetAccessControl(fileSec);
                    fileSec.SetOwner(owner);
                    leftFile.SetAccessControl(fileSec);
                    // The backup folder was created empty, so a non-recursive delete removes it.
                    Directory.Delete(cRightStorage);
                }

                CSD.oIniFile.IniWriteValue("storage", cFileName, null);
            }
            catch (Exception err)
            {
                ErrorMessage = err.Message;
                Success = false;
            }

            return Success;
        }

        private void toolStripStatusLabel2_Click(object sender, EventArgs e)
        {
            // The label's own text, loaded from resources, is what gets handed to the shell, so
            // changing that resource changes where the link goes.
            Process.Start((sender as ToolStripStatusLabel).Text);
        }

        /// <summary>
        /// Runs on the worker thread started by Form1_Load. It reads a version string from a fixed
        /// update address and compares it, trimmed and lowercased, with ProductVersion; on any
        /// difference, not only a higher number, it asks whether to open the download page. Every
        /// failure, including having no network, is swallowed, so the check stays silent when it
        /// cannot run.
        /// </summary>
        private void CheckUpdates()
        {
            try
            {
                WebClient webClient = new WebClient();
                System.IO.Stream strm = webClient.OpenRead("http://www.vendor.example/updates/takeownershipex.txt");
                StreamReader sr = new StreamReader(strm);
                string version = sr.ReadToEnd().Trim().ToLower();
                sr.Close();
                webClient.Dispose();


                if (!version.Equals(Application.ProductVersion.ToLower().Trim()))
                {
                    // The prompt runs on the form's UI thread through Invoke, which blocks this
                    // worker until the user answers.
                    this.Invoke((MethodInvoker)delegate
                    {
						if(MessageBox.Show(Application.ProductName + " "+version + " is available. Download it now?", Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
						{
							string url = "http://www.vendor.example/comment.php?comment.news.18";
                            // Yes opens the page with the system's default handler for the
                            // address.
                            Process.Start(url);

						}
						
                        return;
                    });
                }
            }
            catch (Exception)
            {
             
            }
        }
	}
}

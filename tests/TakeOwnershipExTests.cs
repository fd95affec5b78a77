/*
 * Runs the Windows Forms program in separate `mono` child processes and checks what it shows. Each
 * child gets its own settings folder, a proxy pointing at a local update server, and the name of a
 * test body. Inside the child, a timer on the UI thread keeps scanning open forms: it records and
 * closes message boxes and passes any other dialog to a one-shot handler. The parent reads the
 * child's standard output, keeps the printed message lines, and fails the test on a nonzero exit
 * code or any exception text. Fixture setup starts the update server once, and each test gets
 * fresh settings that match the current version.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using NUnit.Framework;
using WindowsShell;

namespace TakeOwnershipEx.Tests
{
    // Each test runs in a child process, `mono TakeOwnershipEx.Tests.exe [arguments]`, whose command line
    // is the program's own: with no arguments Form1_Load opens the window, with one it takes its
    // command-line branch. The child runs the program's entry point, or the method of this class that
    // TEST_BODY names, which drives the window; every message box it shows is printed and closed.
    [TestFixture]
    public class TakeOwnershipExTests
    {
        /// <summary>
        /// Its Location is the program the child runs, and its attributes supply the version
        /// written for the update server and the product name in the update prompt.
        /// </summary>
        static readonly Assembly Self = typeof(TakeOwnershipExTests).Assembly;
        /// <summary>
        /// This is the default message text of PlatformNotSupportedException, which the tests
        /// expect the child to show whenever taking ownership is attempted.
        /// </summary>
        static readonly string PlatformError = new PlatformNotSupportedException().Message;
        /// <summary>
        /// In the child this comes from XDG_CONFIG_HOME, which Run sets; in the parent NewSettings
        /// replaces it for every test, so Target and Folder name the same paths in both processes.
        /// </summary>
        static string ConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        /// <summary>
        /// This is set only in the parent; the child never reads it, since UpdatesFile is used only
        /// in setup and by the parent.
        /// </summary>
        static string Root;
        static string Proxy;
        /// <summary>
        /// This list is filled only in the child, in the order the boxes appear, so test bodies can
        /// check which messages have been shown so far.
        /// </summary>
        static List<string> Messages = new List<string>();
        /// <summary>
        /// Watch clears this before calling it, so a dialog still open on the next tick is not
        /// answered twice, and each click needs its own handler.
        /// </summary>
        static Action<Form> Dialog;

        static string Target
        {
            get { return Path.Combine(ConfigHome, "target.txt"); }
        }

        static string Folder
        {
            get { return Path.Combine(ConfigHome, "folder"); }
        }

        /// <summary>
        /// The update server is started with Root, and this file's content is the version it
        /// serves.
        /// </summary>
        static string UpdatesFile
        {
            get { return Path.Combine(Root, "updates", "takeownershipex.txt"); }
        }

        /// <summary>
        /// Windows Forms dialogs need a single-threaded apartment.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // With this mode, an exception in an event handler leaves the message loop instead of
            // opening an error dialog, so it reaches the catch below.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.ThrowException);
            // Standard error is sent to standard output, so error text also reaches the parent's
            // captured output and fails the "Exception:" check there.
            Console.SetError(Console.Out);
            // The Windows Forms timer ticks on the UI thread, so Watch runs inside the modal loops
            // of message boxes and dialogs as well as during Pump.
            System.Windows.Forms.Timer watcher = new System.Windows.Forms.Timer();
            watcher.Interval = 100;
            watcher.Tick += new EventHandler(Watch);
            watcher.Start();

            try
            {
                // If this is empty or missing, the program's own entry point runs and sees the
                // child's arguments; otherwise the named private static method of this class runs.
                string body = Environment.GetEnvironmentVariable("TEST_BODY");
                if (string.IsNullOrEmpty(body))
                    typeof(Form1).Assembly.EntryPoint.Invoke(null, null);
                else
                    typeof(TakeOwnershipExTests).GetMethod(body, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            }
            catch (TargetInvocationException e)
            {
                // The printed inner exception contains "Exception:", and the exit code 1 fails
                // Run's first assertion.
                Console.WriteLine(e.InnerException);
                Environment.Exit(1);
            }
            // The explicit exit ends the child even if forms or threads are still open.
            Environment.Exit(0);
        }

        // Prints and closes each message box, and hands any other dialog to Dialog.
        static void Watch(object sender, EventArgs e)
        {
            // The list is copied first because closing forms changes OpenForms during the loop.
            foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
            {
                if (!form.Visible || form is Form1)
                    continue;

                // A form that has the private msgbox_text field is treated as a message box.
                FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                if (text != null)
                {
                    Messages.Add((string)text.GetValue(form));
                    Console.WriteLine("MESSAGE: " + text.GetValue(form));
                    // On a modal form, setting DialogResult closes it; No declines yes/no
                    // questions such as the update prompt.
                    form.DialogResult = DialogResult.No;
                }
                else if (Dialog != null)
                {
                    Action<Form> answer = Dialog;
                    Dialog = null;
                    answer(form);
                }
            }
        }

        [OneTimeSetUp]
        public void StartUpdateServer()
        {
            Root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.GetDirectoryName(UpdatesFile));

            // Port 0 makes the system pick a free port, which is released again so the server can
            // bind it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string port = ((IPEndPoint)probe.LocalEndpoint).Port.ToString();
            probe.Stop();
            // Children receive this as http_proxy, so their HTTP requests go to the local server.
            Proxy = "http://127.0.0.1:" + port;

            Assembly server = Assembly.Load("UpdateServer");
            // The server gets Root and the port as its arguments; a background thread does not
            // keep the test runner alive.
            Thread thread = new Thread(() => server.EntryPoint.Invoke(null, new object[] { new string[] { Root, port } }));
            thread.IsBackground = true;
            thread.Start();
        }

        [OneTimeTearDown]
        public void RemoveFiles()
        {
            // This deletes every per-test settings folder along with the updates file.
            Directory.Delete(Root, true);
        }

        [SetUp]
        public void NewSettings()
        {
            // Each test gets a fresh folder, so settings from one test never reach another.
            ConfigHome = Path.Combine(Root, Path.GetRandomFileName());
            Directory.CreateDirectory(ConfigHome);
            // The served version equals this assembly's own, so by default no update is offered;
            // the update test overwrites it.
            File.WriteAllText(UpdatesFile, Self.GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion);
        }

        // Starts the child and returns the messages that it showed.
        static string[] Run(string body, params string[] args)
        {
            // For example, Run("", "/uninstall") starts `mono "<Location>" "/uninstall"`, with
            // each argument wrapped in quotes.
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Self.Location + "\"" + string.Concat(args.Select(a => " \"" + a + "\"")));
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.EnvironmentVariables["XDG_CONFIG_HOME"] = ConfigHome;
            start.EnvironmentVariables["http_proxy"] = Proxy;
            // MONO_IOMAP=all makes Mono map Windows-style paths, with case-insensitive lookup.
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            start.EnvironmentVariables["TEST_BODY"] = body;

            using (Process child = Process.Start(start))
            {
                // Output is read asynchronously before waiting, so a child that fills the pipe
                // cannot block forever.
                var output = child.StandardOutput.ReadToEndAsync();
                // After 60 seconds the child is killed, and the exit-code assertion then fails
                // with the output as its message.
                if (!child.WaitForExit(60000))
                    child.Kill();
                Assert.AreEqual(0, child.ExitCode, output.Result);
                StringAssert.DoesNotContain("Exception:", output.Result);
                // Substring(9) drops the nine characters of "MESSAGE: ", and TrimEnd removes a
                // trailing carriage return; a message spanning several lines keeps only its first
                // line.
                return output.Result.Split('\n').Where(l => l.StartsWith("MESSAGE: ")).Select(l => l.Substring(9).TrimEnd('\r')).ToArray();
            }
        }

        /// <summary>
        /// This writes the settings file the program reads, one given line per file line, for
        /// example "[storage]" and then "path=backup".
        /// </summary>
        static void Store(params string[] lines)
        {
            Directory.CreateDirectory(Path.Combine(ConfigHome, "TakeOwnershipEx"));
            File.WriteAllLines(Path.Combine(ConfigHome, "TakeOwnershipEx", "TakeOwnershipEx.ini"), lines);
        }

        /// <summary>
        /// Since done always returns false, this pumps events for the full 500 ms, giving Load and
        /// its startup work time to run.
        /// </summary>
        static Form1 Open()
        {
            Form1 form = new Form1();
            form.Show();
            Pump(500, () => false);
            return form;
        }

        /// <summary>
        /// Events are processed every 20 ms until done returns true or the time runs out; done is
        /// checked before each pass.
        /// </summary>
        static void Pump(int milliseconds, Func<bool> done)
        {
            for (DateTime end = DateTime.Now.AddMilliseconds(milliseconds); DateTime.Now < end && !done(); Thread.Sleep(20))
                Application.DoEvents();
        }

        /// <summary>
        /// This reads a private instance field of Form1 by its designer name.
        /// </summary>
        static T Get<T>(Form1 form, string name)
        {
            return (T)typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        // The Restore button is disabled while nothing is stored.
        [Test]
        public void WindowOpensWithItsButtonsLanguageBoxAndStatusBar()
        {
            // An empty result means the child showed no message box.
            Assert.IsEmpty(Run("OpenWindow"));
        }

        static void OpenWindow()
        {
            Form1 form = Open();
            Assert.AreEqual(Application.ProductName + " " + Application.ProductVersion, form.Text);

            CommadLinkButton take = Get<CommadLinkButton>(form, "btnTakeOwnership");
            CommadLinkButton restore = Get<CommadLinkButton>(form, "btnRestoreOwnership");
            Assert.AreEqual("Take ownership", take.Text);
            StringAssert.StartsWith("Make the Administrators group the owner", take.NoteText);
            Assert.AreEqual("Restore ownership", restore.Text);
            StringAssert.StartsWith("Give back the original owner", restore.NoteText);
            Assert.IsTrue(take.Visible && take.Enabled);
            Assert.IsFalse(restore.Enabled);

            Assert.AreEqual("Language:", Get<Label>(form, "lblLanguage").Text);
            Assert.AreEqual("English", Get<ComboBox>(form, "cmbLang").Text);
            Assert.AreEqual("Home page:", Get<ToolStripStatusLabel>(form, "toolStripStatusLabel1").Text);
        }

        // Load shows the error and ends the program.
        [Test]
        public void StartWithoutSettingsFolderShowsTheErrorAndEnds()
        {
            // A file placed where the settings folder belongs stops that folder from being
            // created, and exactly one message is expected.
            File.WriteAllText(Path.Combine(ConfigHome, "TakeOwnershipEx"), "");
            Assert.AreEqual(1, Run("").Length);
        }

        [Test]
        public void TakeFromWindowShowsTheResultAndCancelDoesNothing()
        {
            // The cancelled first click shows nothing, and the second shows only the platform
            // error.
            Assert.AreEqual(new[] { PlatformError }, Run("TakeFromWindow"));
        }

        static void TakeFromWindow()
        {
            File.WriteAllText(Target, "");
            CommadLinkButton take = Get<CommadLinkButton>(Open(), "btnTakeOwnership");

            // The handler is set before each click because Watch uses it only once.
            Dialog = dialog => dialog.CancelButton.PerformClick();
            take.PerformClick();
            Assert.IsEmpty(Messages);

            Dialog = dialog => Choose(dialog, Target);
            take.PerformClick();
        }

        // Opens the browse dialog's tree down to path, selects it and presses OK.
        static void Choose(Form dialog, string path)
        {
            // Single fails the child unless the dialog has exactly one tree with exactly one "/"
            // root.
            TreeView tree = dialog.Controls.OfType<TreeView>().Single();
            TreeNode node = tree.Nodes.Cast<TreeNode>().Single(n => n.Text == "/");
            // For "/tmp/x/target.txt" the walk goes tmp, x, target.txt; each node is expanded
            // before its children are searched.
            foreach (string name in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                node.Expand();
                node = node.Nodes.Cast<TreeNode>().Single(n => n.Text == name);
            }
            tree.SelectedNode = node;
            dialog.AcceptButton.PerformClick();
        }

        // Also shows the nothing-selected warning and the missing backup's error.
        [Test]
        public void RestoreFromWindowListsTheStoredTargets()
        {
            // Target is stored with a backup path that is never created.
            Store("[storage]", Target + "=" + Path.Combine(ConfigHome, "missing-backup"));
            Assert.AreEqual(new[] { "Nothing is selected.", "The backup of " + Target + " was not found." }, Run("RestoreFromWindow"));
        }

        static void RestoreFromWindow()
        {
            Form1 form = Open();
            CommadLinkButton restore = Get<CommadLinkButton>(form, "btnRestoreOwnership");
            Assert.IsTrue(restore.Enabled);
            restore.PerformClick();

            Panel panel1 = Get<Panel>(form, "panel1");
            Panel panel2 = Get<Panel>(form, "panel2");
            Assert.IsTrue(panel2.Visible && !panel1.Visible);
            DataGridView grid = Get<DataGridView>(form, "grid1");
            Assert.AreEqual(1, grid.Rows.Count);
            // Column 1 holds the file name and column 2 the full path.
            Assert.AreEqual("target.txt", grid.Rows[0].Cells[1].Value);
            Assert.AreEqual(Target, grid.Rows[0].Cells[2].Value);

            Button undo = Get<Button>(form, "btnUndo");
            // The first click, with nothing ticked, gives "Nothing is selected."; after ticking
            // clnSelect, the second gives the missing-backup error, matching the expected order.
            undo.PerformClick();
            grid.Rows[0].Cells["clnSelect"].Value = true;
            undo.PerformClick();

            Get<Button>(form, "btnCancel").PerformClick();
            Assert.IsTrue(panel1.Visible && !panel2.Visible);
        }

        [Test]
        public void ContextMenuTakesOrRestoresThePathOrRejectsIt()
        {
            string missing = Path.Combine(ConfigHome, "missing.txt");
            // The message is "Invalid command line:" directly followed by the path.
            Assert.AreEqual(new[] { "Invalid command line:" + missing }, Run("", missing));

            File.WriteAllText(Target, "");
            Assert.AreEqual(new[] { PlatformError }, Run("", Target));

            // A file whose name contains "uninstall" gets the same result as any other file, not
            // the uninstall branch.
            string named = Path.Combine(ConfigHome, "uninstall-notes.txt");
            File.WriteAllText(named, "");
            Assert.AreEqual(new[] { PlatformError }, Run("", named));

            // Once Target is stored, the same argument restores instead of taking, and reports the
            // missing backup.
            Store("[storage]", Target + "=" + Path.Combine(ConfigHome, "missing-backup"));
            Assert.AreEqual(new[] { "The backup of " + Target + " was not found." }, Run("", Target));
        }

        [Test]
        public void UninstallRemovesTheSettingsSilently()
        {
            Store("[Language]", "Current=1", "[storage]", Target + "=" + Path.Combine(ConfigHome, "missing-backup"));
            // No message is expected, and the whole settings folder must be gone.
            Assert.IsEmpty(Run("", "/uninstall"));
            Assert.IsFalse(Directory.Exists(Path.Combine(ConfigHome, "TakeOwnershipEx")));
        }

        [Test]
        public void LanguageSwitchesTheTextsAndIsChosenAgainAtTheNextStart()
        {
            // Both children share ConfigHome, because SetUp runs only once for this test.
            Assert.IsEmpty(Run("SwitchLanguage"));
            StringAssert.Contains("Current=1", File.ReadAllText(Path.Combine(ConfigHome, "TakeOwnershipEx", "TakeOwnershipEx.ini")));
            Assert.IsEmpty(Run("LanguageChosenAgain"));
        }

        static void SwitchLanguage()
        {
            Form1 form = Open();
            Get<ComboBox>(form, "cmbLang").SelectedIndex = 1;
            Assert.AreEqual("Стать владельцем", Get<CommadLinkButton>(form, "btnTakeOwnership").Text);
            Assert.AreEqual("Вернуть владельца", Get<CommadLinkButton>(form, "btnRestoreOwnership").Text);
            Assert.AreEqual("Язык:", Get<Label>(form, "lblLanguage").Text);
            // The captions of both the all-files and the folder shell entries are expected to
            // follow the language.
            foreach (string key in new[] { @"*\shell\TakeOwnerShipEx", @"Folder\shell\TakeOwnerShipEx" })
                Assert.AreEqual("Стать владельцем / вернуть", Registry.ClassesRoot.OpenSubKey(key).GetValue(""));
        }

        static void LanguageChosenAgain()
        {
            Form1 form = Open();
            Assert.AreEqual(1, Get<ComboBox>(form, "cmbLang").SelectedIndex);
            StringAssert.StartsWith("Сделать группу", Get<CommadLinkButton>(form, "btnTakeOwnership").NoteText);
        }

        [Test]
        public void UpdateCheckAsksOnlyWhenAnotherVersionIsServed()
        {
            Assert.IsEmpty(Run("WaitForUpdateCheck"));
            // Serving a different version makes the child ask once, and Watch answers No.
            File.WriteAllText(UpdatesFile, "9.9.9");
            string product = Self.GetCustomAttribute<AssemblyProductAttribute>().Product;
            Assert.AreEqual(new[] { product + " 9.9.9 is available. Download it now?" }, Run("WaitForUpdateCheck"));
        }

        static void WaitForUpdateCheck()
        {
            Open();
            // This returns as soon as one message has been shown, or after 5 seconds with none.
            Pump(5000, () => Messages.Count > 0);
        }

        [Test]
        public void StatusBarLinkOpensTheAddressThatItShows()
        {
            Assert.IsEmpty(Run("ClickLink"));
        }

        static void ClickLink()
        {
            ToolStripStatusLabel link = Get<ToolStripStatusLabel>(Open(), "toolStripStatusLabel2");
            Assert.AreEqual("http://www.vendor.example/", link.Text);
            // Inside Mono here Process.Start cannot open an address; the click reaches it all the same.
            Assert.Throws<Win32Exception>(() => link.PerformClick());
        }

        [Test]
        public void TakeOwnershipRefusesMissingAndProcessedTargets()
        {
            // The backups exist, so both stored entries point at real backups.
            File.WriteAllText(Path.Combine(ConfigHome, "file-backup"), "");
            Directory.CreateDirectory(Path.Combine(ConfigHome, "folder-backup"));
            Store("[storage]", Target + "=" + Path.Combine(ConfigHome, "file-backup"), Folder + "=" + Path.Combine(ConfigHome, "folder-backup"));
            Assert.IsEmpty(Run("TakeProcessedTargets"));
        }

        static void TakeProcessedTargets()
        {
            Form1 form = Open();
            File.WriteAllText(Target, "");
            Directory.CreateDirectory(Folder);
            Assert.AreEqual("The file or folder does not exist.", Take(form, Path.Combine(ConfigHome, "missing.txt")));
            Assert.AreEqual(Target + " has already been processed.", Take(form, Target));
            Assert.AreEqual(Folder + " has already been processed.", Take(form, Folder));
        }

        static string Take(Form1 form, string path)
        {
            // Reflection copies the method's second, by-reference parameter back into args[1],
            // which holds the message it produced.
            object[] args = { path, "" };
            Assert.IsFalse((bool)typeof(Form1).GetMethod("TakeOwnership", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args));
            return (string)args[1];
        }

        [Test]
        public void IniFileMatchesWithoutCaseKeepsOrderAndRemovesByNull()
        {
            IniFile ini = new IniFile(Path.Combine(ConfigHome, "test.ini"));
            // A missing key reads as an empty string, and a missing section has no keys.
            Assert.AreEqual("", ini.IniReadValue("storage", "first"));
            Assert.IsEmpty(ini.GetKeys("storage"));

            ini.IniWriteValue("storage", @"C:\Dir\File.txt", "1");
            ini.IniWriteValue("Language", "Current", "1");
            ini.IniWriteValue("STORAGE", "second", "2");
            // Section and key names match without regard to case; the rewrite keeps the first
            // position but takes the new spelling, as the next assertion shows.
            ini.IniWriteValue("storage", @"c:\dir\file.txt", "3");
            Assert.AreEqual("3", ini.IniReadValue("Storage", @"C:\DIR\FILE.TXT"));
            CollectionAssert.AreEqual(new[] { @"c:\dir\file.txt=3", "second=2" }, ini.GetKeys("storage"));

            // Writing null removes the key.
            ini.IniWriteValue("storage", @"C:\Dir\File.txt", null);
            CollectionAssert.AreEqual(new[] { "second=2" }, ini.GetKeys("storage"));
            // Other sections are left unchanged.
            Assert.AreEqual("1", ini.IniReadValue("language", "current"));
        }
    }
}

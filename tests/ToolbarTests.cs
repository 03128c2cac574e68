/*
 * Tests for two installer programs, each loaded by type name and run through its static Main with
 * command-line arguments while Ui.Boxes records and answers its message boxes, inside a temp
 * folder made the current directory. One installer edits quick-command trigger XML files, a shared
 * one and a per-user one; the other edits a toolbar XML file and creates it only on a Yes answer;
 * both take -u to uninstall and silent to show no box.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml;
using Xunit;

namespace Tests
{
    // Both installers work on files under the current folder (Windows paths are file names here).
    public abstract class InstallerTests : IDisposable
    {
        /// <summary>
        /// The current directory is process-wide, so it is restored before the temp folder is
        /// deleted; this relies on tests not running in parallel.
        /// </summary>
        readonly string home = Environment.CurrentDirectory;
        protected readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        protected readonly Type toolbar;

        protected InstallerTests(string type)
        {
            toolbar = Type.GetType(type, true);
            Directory.CreateDirectory(dir);
            Environment.CurrentDirectory = dir;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = home;
            Directory.Delete(dir, true);
        }

        protected List<string> Main(System.Windows.Forms.DialogResult answer, params string[] args)
        {
            // args is cast to object so Invoke passes it as Main's single string[] argument
            // instead of treating its strings as separate arguments.
            return Ui.Boxes(() => Ui.Call(toolbar, "Main", (object)args), answer);
        }

        protected List<string> Main(params string[] args)
        {
            return Main(System.Windows.Forms.DialogResult.OK, args);
        }

        protected static int Count(string file, string xpath)
        {
            var doc = new XmlDocument();
            doc.Load(file);
            return doc.SelectNodes(xpath).Count;
        }
    }

    public class FqpSpToolbarTests : InstallerTests
    {
        const string common = "travelport/QuickCommandsTriggers.xml", user = "config/Travelport/Smartpoint/QuickCommandsTriggers.xml";

        public FqpSpToolbarTests() : base("FqpSpToolbar.Toolbar, FqpSpToolbar")
        {
            // Set so the per-user configuration folder resolves inside dir, where User places the
            // per-user file.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(dir, "config"));
        }

        // Main finds each file by its Windows name, a literal name here, and XmlDocument opens that
        // name with '\' read as '/': the Windows name is a link to the file.
        void Triggers(string file, string target, string windowsName)
        {
            // Each file starts with one unrelated SEAT command, which uninstall must leave in
            // place.
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, "<QuickCommands><Command Name=\"SEAT\"><RegExp>#SEAT</RegExp></Command></QuickCommands>");
            // WaitForExit makes sure the link exists before Main runs; the link target is resolved
            // from the folder holding the link, which is dir.
            Process.Start("ln", "-s " + target + " '" + windowsName + "'").WaitForExit();
        }

        void Common()
        {
            Triggers(common, "travelport", @"\travelport");
        }

        void User()
        {
            Triggers(user, user, @"config\Travelport\Smartpoint\QuickCommandsTriggers.xml");
        }

        [Fact]
        public void Install_AddsOnceToBothFiles_ThenUninstallRemoves()
        {
            Common();
            User();

            // One run installs into both files and reports both in a single box that ends with the
            // restart request; each file then holds exactly one FQP command matching #FQP.
            string added = Main().Single();
            Assert.Contains("FQP Assistant added to default Quick Commands", added);
            Assert.Contains("FQP Assistant added to Quick Commands for user " + Environment.UserName, added);
            Assert.EndsWith("Please restart Smartpoint", added);
            Assert.Equal(1, Count(common, "/*/Command[@Name='FQP'][RegExp='#FQP']"));
            Assert.Equal(1, Count(user, "/*/Command[@Name='FQP'][RegExp='#FQP']"));

            // Running again finds the entry and adds nothing.
            Assert.Contains("already installed in default Quick Commands", Main().Single());
            Assert.Equal(1, Count(common, "//Command[@Name='FQP']"));

            string removed = Main("-u").Single();
            Assert.Contains("FQP Assistant removed from default Quick Commands", removed);
            Assert.Contains("FQP Assistant removed from Quick Commands for user", removed);
            Assert.Equal(0, Count(user, "//Command[@Name='FQP']"));
            // Uninstall removes FQP from both files but keeps the SEAT command.
            Assert.Equal(1, Count(user, "//Command[@Name='SEAT']"));
        }

        [Fact]
        public void SilentUninstall_RemovesAndSaysNothing()
        {
            User();
            Main();

            Assert.Empty(Main("-u", "silent"));
            Assert.Equal(0, Count(user, "//Command[@Name='FQP']"));
        }

        [Fact]
        public void NoTriggersFile_NamesTheContact()
        {
            // Without either trigger file, one box reports the missing configuration.
            Assert.Equal("Smartpoint configuration file not found\n\nPlease contact administrator support@helpdesk.example", Main().Single());
        }
    }

    public class FqpToolbarTests : InstallerTests
    {
        const string file = @"c:\fp\swdir\VPToolbar.xml";

        public FqpToolbarTests() : base("FqpToolbar.Toolbar, FqpToolbar")
        {
        }

        [Fact]
        public void Install_CreatesFileWithButton_ThenUninstallRemovesIt()
        {
            // Yes answers the create question; the first argument is the install folder, from
            // which the picture and action paths are built, and -en picks English messages.
            var asked = Main(System.Windows.Forms.DialogResult.Yes, @"d:\apps\FQP", "-en");
            Assert.Equal("Galileo Desktop Toolbar not found.\n\nCreate new Toolbar?", asked[0]);
            Assert.Equal("FQP Assistant shortcut added to Galileo Desktop Toolbar", asked[1]);
            var doc = new XmlDocument();
            doc.Load(file);
            var button = doc.SelectSingleNode("/ViewpointToolbar/Buttons/Button");
            Assert.Equal(@"d:\apps\FQP\fqp.bmp", button["Picture"].InnerText);
            Assert.Equal(@"d:\apps\FQP\fqp.exe", button["Action"].InnerText);
            Assert.Equal("SYTAVEL FQP Assistant", button["ToolTip"].InnerText);

            Assert.Equal("FQP Assistant shortcut already installed in Galileo Desktop toolbar", Main("-en").Single());
            // Later runs give no folder; the existing button is found, so the count stays one.
            Assert.Equal(1, Count(file, "//Button"));

            Assert.Equal("FQP Assistant shortcut removed", Main("-u", "-en").Single());
            Assert.Equal(0, Count(file, "//Button"));
            Assert.Equal("FQP Assistant shortcut not found in Galileo Desktop Toolbar", Main("-u", "-en").Single());

            Main("-en");
            // silent is a static field of the installer that outlives this call, so finally sets
            // it back to false for the tests that follow.
            try { Assert.Empty(Main("-u", "silent")); }
            finally { Ui.Static(toolbar, "silent", false); }
            Assert.Equal(0, Count(file, "//Button"));
        }

        [Fact]
        public void Install_AnsweredNo_CreatesNothing_InCzech()
        {
            var asked = Main(System.Windows.Forms.DialogResult.No, "-cz");
            Assert.Equal("Soubor s nabídkou Galileo Desktopu neexistuje.\n\nMám vytvořit nový?", asked.Single());
            // -cz gives the Czech question, and answering No leaves no file behind.
            Assert.False(File.Exists(file));
        }
    }
}

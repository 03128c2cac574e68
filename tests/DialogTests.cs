/*
 * UI tests that drive ClipboardDialog, BannerControl and VersionChecker and check what they leave
 * behind: the clipboard, the banner's visibility and requested address, and the text of message
 * boxes. The banner test plants an uninstall entry in the machine registry, and the version test
 * runs each check in a fresh AppDomain whose config points at a temporary file.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using FQP;
using Microsoft.Web.WebView2.WinForms;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    public class ClipboardDialogTests
    {
        [Theory]
        [InlineData("appendButton", "Clipboard text\nAdded text")]
        [InlineData("replaceButton", "Added text")]
        public void Button_ChangesClipboardAndCloses(string button, string clipboard)
        {
            Clipboard.SetText("Clipboard text");
            var dialog = new ClipboardDialog();
            dialog.Show();
            Assert.Equal("Clipboard text", Ui.Field<TextBox>(dialog, "sampleBox").Text);

            Ui.Field<Button>(dialog, button).PerformClick();

            Assert.True(dialog.IsDisposed);
            // Expected line breaks are turned into Environment.NewLine before comparing, so append
            // must give two lines.
            Assert.Equal(clipboard.Replace("\n", Environment.NewLine), Clipboard.GetText());
        }
    }

    public class BannerTests
    {
        /// <summary>
        /// The entry is written under HKLM, so the test needs write access there; finally removes
        /// the subkey tree and the icon file even after a failed assertion.
        /// </summary>
        const string tool = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\FqpTestsGroupProcessor";

        [Fact]
        public void Banner_AddressNamesInstalledTools_AndCollapsesWhenPageFails()
        {
            string icon = Path.GetTempFileName();
            using (var key = Registry.LocalMachine.CreateSubKey(tool))
            {
                key.SetValue("DisplayName", "SYTAVEL Group Processor 2");
                key.SetValue("DisplayIcon", "\"" + icon + "\",0");
            }
            try
            {
                using (var form = new Form())
                {
                    var banner = new BannerControl();
                    form.Controls.Add(banner);
                    form.Show();
                    // Pumps messages for up to 30 seconds so the stub's background fetch can post
                    // NavigationCompleted back through BeginInvoke; the loop stops as soon as the
                    // banner hides.
                    for (var until = DateTime.Now.AddSeconds(30); banner.Visible && DateTime.Now < until;) Application.DoEvents();

                    Assert.False(banner.Visible);
                    Assert.Equal("https://banner.example/fqp/banner/fqp-banner.html?pcc=&app=FQP&ver=" + System.Reflection.Assembly.GetEntryAssembly().GetName().Version + "&has_fqp=0&has_gp=1&has_fb=0",
                        Ui.Field<WebView2>(banner, "Banner").Source.AbsoluteUri);
                }
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(tool);
                File.Delete(icon);
            }
        }
    }

    public class VersionCheckerTests
    {
        // The published version is read from the address set in the config that the check runs with.
        [Theory]
        [InlineData(1, true)]
        [InlineData(0, false)]
        [InlineData(null, false)]
        public void Check_TellsOnlyOfNewerVersion(int? ahead, bool told)
        {
            Version running = typeof(VersionChecker).Assembly.GetName().Version;
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()), published = Path.Combine(dir, "version.txt");
            Directory.CreateDirectory(dir);
            // ahead 1 publishes the next major version, 0 the running one, and null writes no
            // file, so the download fails; the told case expects Major+1 then .0.0.0, which holds
            // only when minor, build and revision are 0.
            if (ahead != null) File.WriteAllText(published, new Version(running.Major + ahead.Value, running.Minor, running.Build, running.Revision) + "\n");
            File.WriteAllText(Path.Combine(dir, "app.config"), "<configuration><appSettings><add key=\"VersionUrl\" value=\"" + new Uri(published).AbsoluteUri + "\" /></appSettings></configuration>");
            // ConfigurationManager reads the config of the AppDomain it runs in, so each case gets
            // a new domain with its own app.config and the test folder as base for loading
            // assemblies.
            var domain = AppDomain.CreateDomain("check", null, new AppDomainSetup { ApplicationBase = Path.GetDirectoryName(typeof(VersionCheckerTests).Assembly.Location), ConfigurationFile = Path.Combine(dir, "app.config") });
            try
            {
                domain.DoCallBack(Check);
                string boxes = (string)domain.GetData("boxes");
                if (told) Assert.Equal("A new version " + (running.Major + 1) + ".0.0.0 of FQP is available.\nYou are running version " + running + ".", boxes);
                else Assert.Equal("", boxes);
            }
            finally
            {
                AppDomain.Unload(domain);
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// Runs inside that domain: pumps messages until the check's task completes so its
        /// continuation and message box can run, then passes the box texts back joined by '|', an
        /// empty string when none was shown.
        /// </summary>
        static void Check()
        {
            using (var owner = new Form())
            {
                var boxes = Ui.Boxes(() =>
                {
                    Task check = VersionChecker.CheckForUpdateAsync(owner);
                    while (!check.IsCompleted) Application.DoEvents();
                });
                AppDomain.CurrentDomain.SetData("boxes", string.Join("|", boxes));
            }
        }
    }
}

/*
 * Shows a web banner in a WebView2 that fills this user control, and removes the banner from view
 * when it cannot load. On Load, a WebView2 environment is created with its own data folder under
 * local application data and caching switched off by browser arguments. The zoom is then set
 * against the Windows text size, and the page is opened at a URL whose query carries a code read
 * from a FakeGalileo response, the entry assembly version and three flags for products found in
 * the registry uninstall lists. Any failure during setup, and any unsuccessful navigation, ends in
 * CollapseBanner.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;


using Microsoft.Win32;
using System.Text.RegularExpressions;

namespace FQP
{
    public class BannerControl : UserControl
    {
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Created and docked to fill the control in InitializeComponent; its CoreWebView2 exists
        /// only after EnsureCoreWebView2Async completes in the Load handler.
        /// </summary>
        private WebView2 Banner;

        /// <summary>
        /// Base page address; getUrl appends the query string to it.
        /// </summary>
        private readonly string bannerUrl = "https://banner.example/fqp/banner/fqp-banner.html";

        /// <summary>
        /// Used twice: as the prefix of the WebView2 data folder name and as the app query
        /// parameter.
        /// </summary>
        private readonly string app = "FQP";

        public BannerControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Being async void, any exception here would escape to the UI thread, so the whole setup
        /// sits in one try and every failure collapses the banner instead.
        /// </summary>
        private async void BannerControl_Load(object sender, EventArgs e)
        {
            try
            {
                // Subscribed before Source is set, so a failed first navigation still reaches the
                // handler.
                Banner.NavigationCompleted += Banner_NavigationCompleted;

                string webviewRoot = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SYTAVEL Travel Systems", this.app + "Banner");
                try 
                { 
                    // Errors are ignored here; if the folder is still unusable, the environment
                    // creation below throws and the outer catch collapses the banner.
                    Directory.CreateDirectory(webviewRoot);
                }
                catch { }

                var options = new CoreWebView2EnvironmentOptions(
                    additionalBrowserArguments: "--disable-cache --disable-application-cache --disk-cache-size=1"
                );

                var env = await CoreWebView2Environment.CreateAsync(
                    browserExecutableFolder: null,
                    userDataFolder: webviewRoot,
                    options: options
                );

                // Must finish before CoreWebView2 settings are touched, because CoreWebView2 is
                // not available until then.
                await Banner.EnsureCoreWebView2Async(env);

                // Let users press Ctrl+ / Ctrl- for page text size
                Banner.CoreWebView2.Settings.IsZoomControlEnabled = true;

                // Compensate for Windows "Text size" so HTML CSS remains WYSIWYG
                double osTextScale = GetOsTextScaleFactor();
                // Divides out the OS scale; for example a text scale of 1.25 gives a zoom factor
                // of 0.8, so the page renders at its CSS size.
                Banner.ZoomFactor = 1.0 / osTextScale;

                Banner.Source = new Uri(getUrl());
            }
            catch
            {
                CollapseBanner();
            }
        }

        // ---- Auto-adjust for Windows "Text size" (accessibility) ----

        static double GetOsTextScaleFactor()
        {
            // The registry is read only when the WinRT attempt throws; a missing type, property or
            // non-numeric value falls through to the default of 1.0.
            try
            {
                // UISettings (WinRT) is the most accurate across Windows 10/11
                var t = Type.GetType("Windows.UI.ViewManagement.UISettings, Windows, ContentType=WindowsRuntime");
                if (t != null)
                {
                    object settings = Activator.CreateInstance(t);
                    var p = t.GetProperty("TextScaleFactor");
                    if (p != null)
                    {
                        object val = p.GetValue(settings);
                        if (val is float) return (float)val;    // 1.0, 1.25, 1.5, 2.0
                        if (val is double) return (double)val;
                    }
                }
            }
            catch
            {
                try
                {
                    // Fallback: HKCU\Control Panel\Accessibility\TextScaleFactor (percentage)
                    using (var rk = Registry.CurrentUser.OpenSubKey(@"Control Panel\Accessibility"))
                    {
                        if (rk != null)
                        {
                            object raw = rk.GetValue("TextScaleFactor");
                            // The value may be stored as a DWORD or a string; anything else, or an
                            // unparsable string, becomes 0 and is skipped.
                            int pct = (raw is int) ? (int)raw : int.TryParse(raw as string, out var v) ? v : 0;
                            if (pct > 0) return pct / 100.0; // 100 -> 1.0, 125 -> 1.25, 150 -> 1.5, 200 -> 2.0
                        }
                    }
                }
                catch { }
            }

            return 1.0;
        }

        private void Banner_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            // Only failures act here; success leaves the banner visible.
            if (!e.IsSuccess) 
                CollapseBanner();
        }

        private void CollapseBanner()
        {
            // Inside a TableLayoutPanel, hiding alone would leave the row's space, so the row
            // itself is shrunk.
            var layout = this.Parent as TableLayoutPanel;

            if (layout == null)
            {
                this.Visible = false;
                return;
            }

            int row = layout.GetRow(this);
            // Setting Height to 0 with Absolute size makes the row take no space whatever its
            // previous percent or auto style.
            layout.RowStyles[row].Height = 0;
            layout.RowStyles[row].SizeType = SizeType.Absolute;
            this.Visible = false;
        }

        private string getUrl()
        {
            // Every value is escaped with EscapeDataString, so spaces or symbols in the code or
            // version cannot break the query; the three product flags are always 1 or 0.
            return bannerUrl + "?pcc=" + Uri.EscapeDataString(checkPcc())
                  + "&app=" + Uri.EscapeDataString(app) 
                  + "&ver=" + Uri.EscapeDataString(Assembly.GetEntryAssembly().GetName().Version.ToString()) 
                  + "&has_fqp=" + (isApplicationInstalled("SYTAVEL FQP Assistant") ? "1" : "0")
                  + "&has_gp=" + (isApplicationInstalled("SYTAVEL Group Processor") ? "1" : "0")
                  + "&has_fb=" + (isApplicationInstalled("SYTAVEL Fare Builder") ? "1" : "0");
        }

        private string checkPcc()
        {
            FakeGalileo gal = new FakeGalileo();
            // The response is split on newlines and scanned for the first line containing " ACTIVE
            // ".
            string[] lines = gal.Send("OP/W*").Split('\n');
            string pcc = "";
            foreach (string line in lines)
            {
                if (line.Contains(" ACTIVE "))
                {
                    // e.g. 3C/XXXX, 1G/XXX, 2H/XXXX
                    pcc = new Regex("(?<=\\s\\w{2}/)( \\w{3}|\\w{4})(?=\\s)").Match(line).Value.Trim();
                    if (!string.IsNullOrEmpty(pcc)) break;

                    // Generic travelport
                    pcc = new Regex("(?<=\\w+/)( \\w{3}|\\w{4})(?=\\s)").Match(line).Value.Trim();
                    break;
                }
            }
            
            // Empty when no ACTIVE line or no match was found, which is then sent as an empty
            // parameter.
            return pcc;
         }

        public bool isApplicationInstalled(string application)
         {
             // findApplication returns null when nothing is found, and GetDirectoryName of null is
             // null, so this yields false.
             return !string.IsNullOrEmpty(Path.GetDirectoryName(findApplication(application)));
         }

        /// <summary>
        /// Searches both the native and 32-bit uninstall registry views, matching DisplayName by
        /// case-insensitive substring; the first matching entry that yields an existing file wins,
        /// tried in the order DisplayIcon, InstallLocation plus name.exe, then UninstallString.
        /// </summary>
        public string findApplication(string application)
        {
            string[] bases = new[]
            {
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall",
                @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall"
            };

            foreach (var basePath in bases)
            {
                using (var root = Registry.LocalMachine.OpenSubKey(basePath))
                {
                    if (root == null) continue;

                    foreach (var name in root.GetSubKeyNames())
                    {
                        using (var k = root.OpenSubKey(name))
                        {
                            if (k == null) continue;
                            var display = k.GetValue("DisplayName") as string;
                            if (string.IsNullOrEmpty(display)) continue;

                            if (display.IndexOf(application, StringComparison.OrdinalIgnoreCase) >= 0)
                            {
                                // Prefer DisplayIcon (often corresponds to main EXE)
                                var displayIcon = k.GetValue("DisplayIcon") as string;
                                if (!string.IsNullOrEmpty(displayIcon))
                                {
                                    var path = ExtractExecutablePath(displayIcon);
                                    // Each candidate is checked with File.Exists, so a stale
                                    // registry entry whose file is gone falls through to the next
                                    // candidate.
                                    if (File.Exists(path)) return path;
                                }

                                // Try InstallLocation + application + ".exe"
                                var installLocation = k.GetValue("InstallLocation") as string;
                                if (!string.IsNullOrEmpty(installLocation))
                                {
                                    var guessed = Path.Combine(installLocation, application + ".exe");
                                    if (File.Exists(guessed)) return guessed;
                                }

                                // Try UninstallString just in case it contains path
                                var uninstall = k.GetValue("UninstallString") as string;
                                if (!string.IsNullOrEmpty(uninstall))
                                {
                                    var path = ExtractExecutablePath(uninstall);
                                    if (File.Exists(path)) return path;
                                }
                            }
                        }
                    }
                }
            }

            return null;
        }
        
        /// <summary>
        /// For example "C:\App\a.exe",0 returns C:\App\a.exe from inside the quotes.
        /// </summary>
        private string ExtractExecutablePath(string input)
        {
            // e.g. "C:\Program Files\App\app.exe",0 OR C:\Program Files\App\app.exe /repair
            if (input.StartsWith("\""))
            {
                int end = input.IndexOf('"', 1);
                // When no closing quote follows, or the quotes are empty, the whole input is
                // returned with quotes trimmed.
                return end > 1 ? input.Substring(1, end - 1) : input.Trim('\"');
            }

            // An unquoted path may hold spaces, so it ends at its ".exe" where it has one.
            var iExe = input.IndexOf(".exe", StringComparison.OrdinalIgnoreCase);
            if (iExe > 0) return input.Substring(0, iExe + 4);

            // Without ".exe", the text before a comma such as an icon index, or else before the
            // first space, is taken as the path.
            var iComma = input.IndexOf(',');
            if (iComma > 0) return input.Substring(0, iComma).Trim();
            var iSpace = input.IndexOf(' ');
            return (iSpace > 0 ? input.Substring(0, iSpace).Trim() : input).Trim('\"');
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Wires the Load handler, so the WebView2 setup only starts once the control is loaded.
        /// </summary>
        private void InitializeComponent()
        {
            this.Banner = new WebView2();
            ((System.ComponentModel.ISupportInitialize)(this.Banner)).BeginInit();
            this.SuspendLayout();
            // 
            // Banner
            // 
            this.Banner.AllowExternalDrop = true;
            this.Banner.CreationProperties = null;
            this.Banner.DefaultBackgroundColor = Color.White;
            this.Banner.Dock = DockStyle.Fill;
            this.Banner.Location = new Point(0, 0);
            this.Banner.Name = "Banner";
            this.Banner.Size = new Size(150, 150);
            this.Banner.TabIndex = 0;
            this.Banner.ZoomFactor = 1D;
            // 
            // BannerControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.Banner);
            this.Name = "BannerControl";
            this.Load += new EventHandler(this.BannerControl_Load);
            ((System.ComponentModel.ISupportInitialize)(this.Banner)).EndInit();
            this.ResumeLayout(false);
        }
    }
}

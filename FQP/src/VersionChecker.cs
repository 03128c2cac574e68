/*
 * Downloads the version text found at the VersionUrl app setting and compares it with this
 * assembly's version, showing a message box over owner only when the text parses and is higher.
 */
using System;
using System.Configuration;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace FQP
{
    /// <summary>
    /// Tells the user when a newer version is published; any failure is silent, as fqp_Load is
    /// async void.
    /// </summary>
    public static class VersionChecker
    {
        public static async Task CheckForUpdateAsync(Form owner)
        {
            try
            {
                string published;
                using (WebClient client = new WebClient())
                {
                    published = await client.DownloadStringTaskAsync(ConfigurationManager.AppSettings["VersionUrl"]);
                }

                Version latest;
                Version running = typeof(VersionChecker).Assembly.GetName().Version;
                if (Version.TryParse(published.Trim(), out latest) && latest > running)
                {
                    MessageBox.Show(owner, "A new version " + latest + " of FQP is available.\nYou are running version " + running + ".", "Update available", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch { }
        }
    }
}

// Stand-in for the WebView2 renderer (NuGet Microsoft.Web.WebView2), used where its control and
// browser runtime cannot run: it renders nothing, fetches the Source address and reports whether
// the page came back. Only the members that BannerControl calls are here.
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;

namespace Microsoft.Web.WebView2.Core
{
    public class CoreWebView2EnvironmentOptions
    {
        public CoreWebView2EnvironmentOptions(string additionalBrowserArguments = null)
        {
            AdditionalBrowserArguments = additionalBrowserArguments;
        }

        public string AdditionalBrowserArguments { get; set; }
    }

    public class CoreWebView2Environment
    {
        public static Task<CoreWebView2Environment> CreateAsync(string browserExecutableFolder = null, string userDataFolder = null, CoreWebView2EnvironmentOptions options = null)
        {
            // A null userDataFolder fails here with DirectoryNotFoundException; the real
            // CreateAsync uses a default folder when it is null.
            return Task.Run(() =>
            {
                // The user data folder must exist: the browser keeps its profile there.
                if (!Directory.Exists(userDataFolder)) throw new DirectoryNotFoundException(userDataFolder);
                return new CoreWebView2Environment();
            });
        }
    }

    public class CoreWebView2Settings
    {
        public bool IsZoomControlEnabled { get; set; } = true;
    }

    public class CoreWebView2
    {
        public CoreWebView2Settings Settings { get; } = new CoreWebView2Settings();
    }

    public class CoreWebView2NavigationCompletedEventArgs : EventArgs
    {
        public CoreWebView2NavigationCompletedEventArgs(bool isSuccess)
        {
            IsSuccess = isSuccess;
        }

        public bool IsSuccess { get; }
    }
}

namespace Microsoft.Web.WebView2.WinForms
{
    public class CoreWebView2CreationProperties
    {
    }

    public class WebView2 : Control, ISupportInitialize
    {
        private Uri source;

        public bool AllowExternalDrop { get; set; }

        public CoreWebView2CreationProperties CreationProperties { get; set; }

        public Color DefaultBackgroundColor { get; set; }

        public double ZoomFactor { get; set; } = 1.0;

        public CoreWebView2 CoreWebView2 { get; private set; }

        public event EventHandler<CoreWebView2NavigationCompletedEventArgs> NavigationCompleted;

        // Setting Source requests the page; NavigationCompleted follows on the control's thread.
        public Uri Source
        {
            get { return source; }
            set
            {
                source = value;
                Task.Run(() =>
                {
                    bool isSuccess;
                    try
                    {
                        using (var client = new WebClient())
                        {
                            client.DownloadString(value);
                        }
                        isSuccess = true;
                    }
                    catch
                    {
                        isSuccess = false;
                    }
                    BeginInvoke(new Action(() => NavigationCompleted?.Invoke(this, new CoreWebView2NavigationCompletedEventArgs(isSuccess))));
                });
            }
        }

        /// <summary>
        /// The environment argument is ignored and the task is already complete; the real control
        /// uses that environment to start its browser process and completes once the browser is
        /// ready.
        /// </summary>
        public Task EnsureCoreWebView2Async(CoreWebView2Environment environment = null)
        {
            CoreWebView2 = new CoreWebView2();
            return Task.FromResult(0);
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}

/*
 * Runs a single sign-on inside an embedded WebView2 browser and hands the resulting cookies to the
 * caller. Once shown, the form checks for the WebView2 runtime, creates a browser environment with
 * its own data folder, subscribes to navigation completion and opens the login URI. The first
 * completed navigation that matches a success redirect collects the login host's cookies, converts
 * them, stores them in Result and closes with OK. A missing runtime or a failed start closes with
 * Abort. An empty cookie set only shows a warning and keeps the browser open.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using Norlelia.Common;
using Norlelia.Tools.MSWordReportDesigner.Authorization;
using Norlelia.Tools.MSWordReportDesigner.Common;

namespace Norlelia.Tools.MSWordReportDesigner
{
    public class LoginSSOWindow : BaseForm
    {

        private readonly Uri _loginUri;
        /// <summary>
        /// Holds only the non-null redirect targets. A navigation counts as a success when its host
        /// and path match any of them.
        /// </summary>
        private readonly IReadOnlyCollection<Uri> _successRedirectUris;
        /// <summary>
        /// Set while a success redirect is being processed so later navigation events are ignored.
        /// It is cleared again when no cookies could be collected, so the capture can be retried.
        /// </summary>
        private bool _resultCaptured;
        private System.ComponentModel.IContainer components;
        private WebView2 WebView;

        public LoginSSOWindow(ISellezoConnection sellezoConnection, Uri loginUri, IEnumerable<Uri> successRedirectUris) : base(sellezoConnection)
        {
            _loginUri = loginUri ?? throw new ArgumentNullException(nameof(loginUri));
            if (successRedirectUris == null)
            {
                throw new ArgumentNullException(nameof(successRedirectUris));
            }
            // Null entries are dropped before the count check, so a list of only nulls is rejected
            // just like an empty one.
            var uris = successRedirectUris.Where(uri => uri != null).ToList();
            if (uris.Count == 0)
            {
                throw new ArgumentException("At least one redirect URI must be provided", nameof(successRedirectUris));
            }
            _successRedirectUris = uris;
            InitializeComponent();
        }

        public LoginSsoResult Result { get; private set; }


        private async Task InitializeWebViewAsync()
        {
            // A fixed per-user data folder keeps the browser profile, including sign-in cookies,
            // between openings of this window.
            var folderPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "Sellezo",
                "MSWordReportDesigner",
                "WebView2");
            Directory.CreateDirectory(folderPath);

            // Passing null as the browser folder uses the installed WebView2 runtime.
            var environment = await Microsoft.Web.WebView2.Core.CoreWebView2Environment
                .CreateAsync(null, folderPath);
            await WebView.EnsureCoreWebView2Async(environment);

            // The handler is attached before Source is set, so the completion of the first
            // navigation is not missed.
            WebView.CoreWebView2.NavigationCompleted += CoreWebView2OnNavigationCompleted;
            WebView.Source = _loginUri;
        }

        private bool IsWebView2Available()
        {
            try
            {
                // Any exception while querying the runtime version counts as unavailable, and so
                // does an empty version string.
                return !string.IsNullOrEmpty(CoreWebView2Environment.GetAvailableBrowserVersionString());
            }
            catch
            {
                return false;
            }
        }

        private void ShowWebView2MissingMessage()
        {
            string message = new LocalizableString("Norlelia.Tools.MSWordReportDesigner",
                                "LoginSSOWindow.WebView2Missing").ToString();
            MessageBox.Show(
                this,
                message,
                Text,
                MessageBoxButtons.OK,
                MessageBoxIcon.Warning);
            DialogResult = DialogResult.Abort;
            Close();
        }

        private void HandleInitializationError(Exception exception)
        {
            Logger.ErrorLog(exception.Message, exception.ToString());
            string message = new LocalizableString("Norlelia.Tools.MSWordReportDesigner",
                "LoginSSOWindow.InitializationError").ToString();
            MessageBox.Show(
                this,
                message,
                Text,
                MessageBoxButtons.OK,
                MessageBoxIcon.Error);
            DialogResult = DialogResult.Abort;
            Close();
        }

        private async void CoreWebView2OnNavigationCompleted(object sender,
            CoreWebView2NavigationCompletedEventArgs e)
        {
            // Failed navigations, a capture already in progress and a browser without a core are
            // all ignored.
            if (!e.IsSuccess || _resultCaptured || WebView.CoreWebView2 == null)
            {
                return;
            }

            // The browser's current address is what gets compared with the redirect list.
            var current = WebView.Source;
            if (current == null || !IsSuccessRedirect(current))
            {
                return;
            }

            // The flag is set before the first await, so navigation events that arrive while
            // cookies are being read return early.
            _resultCaptured = true;
            // All profile cookies are read and then limited to the sign-in host, so cookies scoped
            // to other paths on that host are included.
            var webCookies = (await WebView.CoreWebView2.CookieManager.GetCookiesAsync(null))
                .Where(IsLoginHostCookie).ToList();
            var cookies = ConvertCookies(webCookies).ToList();
            if (cookies.Count == 0)
            {
                ShowCookieCollectionError();
                return;
            }

            // Each cookie is added on its own. A cookie the container rejects with a
            // CookieException is logged with its name, domain and path and skipped, and the rest
            // are still added.
            var jar = new CookieContainer();
            foreach (var cookie in cookies)
            {
                try
                {
                    jar.Add(cookie);
                }
                catch (CookieException ex)
                {
                    string details = "Name: " + cookie.Name + ", Domain: " + cookie.Domain + ", Path: " + cookie.Path;
                    string message = new LocalizableString("Norlelia.Tools.MSWordReportDesigner",
                "LoginSSOWindow.CookieAddError").ToString();
                    Logger.ErrorLog(message + " " + details, ex.ToString());
                }
            }

            // The capture fails here only when every cookie was rejected.
            if (jar.Count == 0)
            {
                ShowCookieCollectionError();
                return;
            }

            // The header and the Cookies list are built from all converted cookies, including any
            // the container rejected.
            string header = string.Join("; ", cookies.Select(cookie => cookie.Name + "=" + cookie.Value));
            Result = new LoginSsoResult(cookies, jar, header);
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Lazily maps WebView2 cookies to System.Net cookies, skipping nulls and keeping name,
        /// value, path, domain, HttpOnly and Secure.
        /// </summary>
        private IEnumerable<Cookie> ConvertCookies(IReadOnlyList<CoreWebView2Cookie> cookies)
        {
            if (cookies == null)
            {
                yield break;
            }

            foreach (var cookie in cookies)
            {
                if (cookie == null)
                {
                    continue;
                }

                var clientCookie = new Cookie(cookie.Name, cookie.Value, cookie.Path, cookie.Domain)
                {
                    HttpOnly = cookie.IsHttpOnly,
                    Secure = cookie.IsSecure
                };

                // Session cookies keep the default Expires value, so they get no fixed expiry.
                if (!cookie.IsSession)
                {
                    clientCookie.Expires = cookie.Expires;
                }

                yield return clientCookie;
            }
        }

        /// <summary>
        /// The cookie domain is compared with the login host after removing a leading dot. Domain
        /// .x.y matches hosts x.y and login.x.y, but domain login.x.y does not match host x.y.
        /// </summary>
        private bool IsLoginHostCookie(CoreWebView2Cookie cookie)
        {
            if (cookie == null || string.IsNullOrEmpty(cookie.Domain))
            {
                return false;
            }

            var domain = cookie.Domain.TrimStart('.');
            var host = _loginUri.Host;
            return string.Equals(host, domain, StringComparison.OrdinalIgnoreCase) ||
                   host.EndsWith("." + domain, StringComparison.OrdinalIgnoreCase);
        }

        private void ShowCookieCollectionError()
        {
            // Cleared so a later successful redirect, for example after the user signs in again,
            // can retry the capture.
            _resultCaptured = false;
            string message = new LocalizableString("Norlelia.Tools.MSWordReportDesigner",
                "LoginSSOWindow.CookieCollectionError").ToString();
            MessageBox.Show(
                this,
                message,
                Text,
                MessageBoxButtons.OK,
                MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Scheme, port, query and fragment are ignored. Path case and trailing slashes do not
        /// matter, so /done/ and /Done match.
        /// </summary>
        private bool IsSuccessRedirect(Uri uri)
        {
            if (uri == null)
            {
                return false;
            }

            foreach (var redirectUri in _successRedirectUris)
            {
                if (string.Equals(uri.Host, redirectUri.Host, StringComparison.OrdinalIgnoreCase) &&
                    string.Equals(uri.AbsolutePath.TrimEnd('/'), redirectUri.AbsolutePath.TrimEnd('/'),
                        StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        protected override void LocalizeForm()
        {
            base.LocalizeForm();
            Text = new LocalizableString("Norlelia.Tools.MSWordReportDesigner",
                "LoginSSOWindow.Caption").ToString();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Localization runs on load, after the base form's own load handling.
            LocalizeForm();
        }

        /// <summary>
        /// Nothing awaits this async void override, so exceptions from starting the browser are
        /// caught here and turned into an Abort result.
        /// </summary>
        protected override async void OnShown(EventArgs e)
        {
            base.OnShown(e);

            if (!IsWebView2Available())
            {
                ShowWebView2MissingMessage();
                return;
            }

            try
            {
                await InitializeWebViewAsync();
            }
            catch (Exception ex)
            {
                HandleInitializationError(ex);
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // The handler is detached only when the browser core exists. If initialization never
            // finished, the handler was never attached.
            if (WebView?.CoreWebView2 != null)
            {
                WebView.CoreWebView2.NavigationCompleted -= CoreWebView2OnNavigationCompleted;
            }
            base.OnFormClosed(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The WebView is disposed and set to null, so later null-conditional checks treat
                // the browser as gone.
                if (WebView != null)
                {
                    WebView.Dispose();
                    WebView = null;
                }
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a single WebView that fills a 900 by 600 client area. CreationProperties stays
        /// null, so the environment passed in InitializeWebViewAsync is the one used.
        /// </summary>
        private void InitializeComponent()
        {
            this.WebView = new Microsoft.Web.WebView2.WinForms.WebView2();
            ((System.ComponentModel.ISupportInitialize)(this.WebView)).BeginInit();
            this.SuspendLayout();
            this.WebView.AllowExternalDrop = true;
            // The WebView2 package names it CreationProperties, not SellezonProperties.
            this.WebView.CreationProperties = null;
            this.WebView.DefaultBackgroundColor = System.Drawing.Color.White;
            this.WebView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.WebView.Location = new System.Drawing.Point(0, 0);
            this.WebView.Name = "WebView";
            this.WebView.Size = new System.Drawing.Size(900, 600);
            this.WebView.TabIndex = 0;
            this.WebView.ZoomFactor = 1D;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(900, 600);
            this.Controls.Add(this.WebView);
            this.MinimizeBox = false;
            this.Name = "LoginSSOWindow";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "LoginSSOWindow";
            ((System.ComponentModel.ISupportInitialize)(this.WebView)).EndInit();
            this.ResumeLayout(false);
        }
    }
}

using System;
using System.Diagnostics;
using System.Net;
using System.Windows.Forms;
using ConnectorLibrary;

namespace AdaptorMYOBAccountRight2016
{
    /// <summary>
    /// Utility window for the OAuth authorize step of MYOB cloud hosted company files. It builds the sign-in address from the
    /// cloud settings, takes the access code MYOB hands back to the redirect URL, and exchanges it for a refresh token that the
    /// user copies into the adaptor settings.
    /// </summary>
    public partial class CloudAccessForm : Form
    {
        string cloudAuthenticationURI = "";
        string cloudAppRedirectURL = "";
        string myobDeveloperKey = "";
        string myobDeveloperPass = "";

        /// <summary>
        /// Constructor for the cloud access form
        /// </summary>
        /// <param name="cloudAuthenticationURI">Base address of the MYOB cloud authentication service</param>
        /// <param name="cloudAppRedirectURL">Redirect URL registered for the MYOB developer key</param>
        /// <param name="myobDeveloperKey">MYOB developer key (OAuth client id)</param>
        /// <param name="myobDeveloperPass">MYOB developer secret (OAuth client secret)</param>
        /// <param name="cloudOAuthRefreshToken">Refresh token currently in the settings</param>
        public CloudAccessForm(string cloudAuthenticationURI, string cloudAppRedirectURL, string myobDeveloperKey, string myobDeveloperPass, string cloudOAuthRefreshToken)
        {
            InitializeComponent();
            this.cloudAuthenticationURI = cloudAuthenticationURI.Trim().TrimEnd('/');
            this.cloudAppRedirectURL = cloudAppRedirectURL.Trim();
            this.myobDeveloperKey = myobDeveloperKey.Trim();
            this.myobDeveloperPass = myobDeveloperPass;
            txtSignInURL.Text = getSignInURL();
            txtRefreshToken.Text = cloudOAuthRefreshToken;
        }

        /// <summary>
        /// Address of the MYOB sign-in page that asks the user to allow the developer key access to company files, and then sends
        /// the browser to the redirect URL with the access code in its "code" parameter.
        /// </summary>
        string getSignInURL()
        {
            return cloudAuthenticationURI + "/oauth2/account/authorize?client_id=" + WebUtility.UrlEncode(myobDeveloperKey)
                + "&redirect_uri=" + WebUtility.UrlEncode(cloudAppRedirectURL) + "&response_type=code&scope=CompanyFile";
        }

        /// <summary>
        /// Returns the access code from the text the user pasted: either the code itself or the whole redirect address.
        /// </summary>
        static string getAccessCode(string pastedText)
        {
            string text = pastedText.Trim();
            int queryStart = text.IndexOf('?');
            if (queryStart < 0)
            {
                return text;
            }

            foreach (string parameter in text.Substring(queryStart + 1).Split('&'))
            {
                if (parameter.StartsWith("code="))
                {
                    return WebUtility.UrlDecode(parameter.Substring(5));
                }
            }
            return "";
        }

        private void btnOpenSignIn_Click(object sender, EventArgs e)
        {
            try
            {
                Process.Start(txtSignInURL.Text);
            }
            catch (Exception ex)
            {
                lblStatus.Text = "Unable to open a web browser, copy the sign-in address into one instead. " + ex.Message;
            }
        }

        private void btnGetRefreshToken_Click(object sender, EventArgs e)
        {
            string accessCode = getAccessCode(txtAccessCode.Text);
            if (accessCode == "")
            {
                lblStatus.Text = "Enter the access code, or the address the browser was sent to after signing in.";
                return;
            }

            string oauthRefreshToken;
            string oauthAccessToken;
            Cursor = Cursors.WaitCursor;
            WebResultHTTPResponse result = AdaptorMYOBAccountRight2016.getOauthRefreshToken(cloudAuthenticationURI, accessCode, cloudAppRedirectURL, myobDeveloperKey, myobDeveloperPass, out oauthRefreshToken, out oauthAccessToken);
            Cursor = Cursors.Default;

            if (result.resultStatus == WebResultConstants.RESULT_SUCCESS)
            {
                txtRefreshToken.Text = oauthRefreshToken;
                lblStatus.Text = "The refresh token was obtained. Copy it into the MYOB Cloud Refresh Token setting and save the settings.";
            }
            else
            {
                lblStatus.Text = "Unable to obtain a refresh token. " + result.message;
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}

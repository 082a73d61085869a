/*
 * Shows a MaterialSkin sign-in dialog that checks connectivity, posts the credentials to the login
 * endpoint and, on success, stores the returned user profile in application Settings.
 * BtnLogin_Click drives each attempt in order: it shows the loading overlay, probes a URL through
 * IsInternetConnected and IsUrlReachable, calls validateLogin, then calls
 * updateUserLanguageOnLogin before anything is saved. After saving, the form either closes with
 * IsSubmitted set and refreshes the optional ribbon, or opens PasswordResetForm when the server
 * sets updatePassword to 1. Settings.Default is the shared state: InitializeLanguage reads and
 * writes appLanguage, a successful login writes the t* fields, and ResetProperties clears them.
 */
using MaterialSkin;
using MaterialSkin.Controls;
using Newtonsoft.Json;
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using alvonia.Properties;
using System.ComponentModel;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;


namespace alvonia
{
    /// <summary>
    /// Callers read IsSubmitted, Username and Password once the dialog closes. The ribbon argument
    /// may be null and is only touched after a full successful login.
    /// </summary>
    public class LoginForm : MaterialForm
    {
        /// <summary>
        /// Holds the MaterialSkinManager singleton. Registering the form with it is what applies
        /// the theme and colours below.
        /// </summary>
        private MaterialSkinManager skinManager;
        private MaterialTextBox2 txtUsername;
        private MaterialTextBox2 txtPassword;
        private MaterialButton btnLogin;
        private MaterialButton btnCancel;
        private MaterialLabel lblLogin;
        private PictureBox logo;
        private FlowLayoutPanel buttonPanel;
        private TableLayoutPanel tableLayout;
        /// <summary>
        /// Half-transparent cover shown during network calls. It is a direct child of the form so
        /// that SetFormLoadingState can skip it while disabling everything else.
        /// </summary>
        private Panel overlayPanel;
        private PictureBox pictureBoxLoader;
        /// <summary>
        /// Win32 system-menu command for the title-bar Close item. Graying it stops the user from
        /// closing the form while PasswordResetForm is open.
        /// </summary>
        private const uint SC_CLOSE = 0xF060;
        private const uint MF_BYCOMMAND = 0x00000000;
        private const uint MF_GRAYED = 0x00000001;
        /// <summary>
        /// Shares the value 0 with MF_BYCOMMAND, so passing it alone both identifies the item by
        /// command ID and enables it.
        /// </summary>
        private const uint MF_ENABLED = 0x00000000;
        /// <summary>
        /// Nothing in this class sets this field, so Dispose skips it while it stays null.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// With bRevert false this returns the window's own system menu so items can be grayed or
        /// enabled in place.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        [DllImport("user32.dll")]
        private static extern bool EnableMenuItem(IntPtr hMenu, uint uIDEnableItem, uint uEnable);

        /// <summary>
        /// May be null. It is only used to call UpdateRibbonButtons just before a successful login
        /// closes the form.
        /// </summary>
        private readonly Ribbon1 ribbon;

        /// <summary>
        /// Becomes true only on the success path that needs no password update. Cancel and every
        /// error leave it false.
        /// </summary>
        public bool IsSubmitted { get; private set; }
        /// <summary>
        /// Both properties read the text boxes live, so after the reset path clears txtPassword,
        /// Password returns an empty string.
        /// </summary>
        public string Username => txtUsername.Text;
        public string Password => txtPassword.Text;

        /// <summary>
        /// The call order matters. SetupUI must create the controls before InitializeLanguage,
        /// because SwitchLanguage invalidates buttonPanel and tableLayout and UpdateUI writes to
        /// the labels and buttons.
        /// </summary>
        public LoginForm(Ribbon1 ribbon = null)
        {
            InitializeComponent();
            this.ribbon = ribbon;
            SetupMaterialSkin();
            SetupUI();
            InitializeLoadingOverlay();
            InitializeLanguage();
        }

        private void SetupMaterialSkin()
        {
            skinManager = MaterialSkinManager.Instance;
            skinManager.AddFormToManage(this);
            skinManager.Theme = MaterialSkinManager.Themes.LIGHT;
            // The arguments are primary, dark primary, light primary, accent and the text shade
            // used on primary surfaces.
            skinManager.ColorScheme = new ColorScheme(
                Primary.LightBlue800, Primary.LightBlue900, Primary.LightBlue500,
                Accent.LightBlue200, TextShade.WHITE
            );
            // This is the title under the culture current at the time. UpdateUI sets it again
            // after InitializeLanguage switches the thread culture.
            Text = LResources.Title.Videoconferencia;
            // This outer size replaces the ClientSize set earlier in InitializeComponent.
            Size = new Size(500, 300);
            MinimumSize = new Size(400, 250);
            MaximizeBox = false;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            // The window icon is built from the bytes of the embedded Logo resource.
            using(var stream = new MemoryStream(Properties.Resources.Logo))
            {
                this.Icon = new Icon(stream);
            }
        }

        private void SetupUI()
        {
            // The left column (35%) holds the logo. The right column (65%) holds the title, the
            // two inputs and the buttons in rows 0 to 3, each row sized to its content.
            tableLayout = new TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                ColumnCount = 2,
                RowCount = 4,
                Padding = new Padding(10)
            };
            tableLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 35));
            tableLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 65));
            tableLayout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            tableLayout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            tableLayout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            tableLayout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            Controls.Add(tableLayout);

            logo = new PictureBox
            {
                SizeMode = PictureBoxSizeMode.Zoom,
                Dock = DockStyle.Fill,
                AccessibleName = "Company logo"
            };
            // The logo is read from a fixed absolute path. Any failure, such as a missing file or
            // a bad image, leaves the picture empty instead of stopping construction.
            try
            {
                string imagePath = @"C:/Program Files/Weldavex/Dallatec Outlook AddIn/Images/Logo.png";
                logo.Image = Image.FromFile(imagePath);
            }
            catch (Exception)
            {
                logo.Image = null;
            }
            tableLayout.Controls.Add(logo, 0, 0);
            // The logo runs down the whole left column beside every right-hand row.
            tableLayout.SetRowSpan(logo, 5);

            lblLogin = new MaterialLabel
            {
                Text = LResources.Title.Login,
                Font = new Font("Roboto", 16, FontStyle.Bold),
                Dock = DockStyle.Top,
                TextAlign = ContentAlignment.TopCenter,
                AccessibleName = "Sign In title"
            };
            tableLayout.Controls.Add(lblLogin, 1, 0);

            txtUsername = new MaterialTextBox2
            {
                Hint = LResources.Label.UserID,
                Dock = DockStyle.Top,
                TabIndex = 0,
                AccessibleName = "Username input"
            };
            // Both text boxes call UpdateLoginButtonState on every edit, so the Login button
            // tracks whether both fields hold text.
            txtUsername.TextChanged += (s, e) => UpdateLoginButtonState();
            tableLayout.Controls.Add(txtUsername, 1, 1);

            txtPassword = new MaterialTextBox2
            {
                Hint = LResources.Label.Password,
                UseSystemPasswordChar = true,
                Dock = DockStyle.Top,
                TabIndex = 1,
                AccessibleName = "Password input"
            };
            txtPassword.TextChanged += (s, e) => UpdateLoginButtonState();
            // Clears a whitespace-only password when the field gains focus. For example "   "
            // becomes "", which fires TextChanged and keeps Login disabled.
            txtPassword.Enter += (s, e) => {
                if (txtPassword.Text.Trim() == "")
                {
                    txtPassword.Text = "";
                }
            }; 
            txtPassword.Leave += (s, e) => {};
            // Selecting all on focus means typing replaces any existing password instead of
            // appending to it.
            txtPassword.GotFocus += (s, e) => txtPassword.SelectAll();
            txtPassword.Paint += (s, e) => { };
            tableLayout.Controls.Add(txtPassword, 1, 2);

            buttonPanel = new FlowLayoutPanel
            {
                Dock = DockStyle.Top,
                AutoSize = true,
                FlowDirection = FlowDirection.LeftToRight
            };
            // Cancel is added to the flow panel first, so it appears left of Login, but TabIndex 3
            // puts it after Login (2) in tab order.
            btnCancel = new MaterialButton
            {
                Text = LResources.Button.Cancel,
                Type = MaterialButton.MaterialButtonType.Outlined,
                TabIndex = 3,
                AccessibleName = "Cancel button",
                Size = new Size(100, 36)
            };
            // Login starts disabled. Only UpdateLoginButtonState enables it, once both fields
            // contain non-whitespace text.
            btnLogin = new MaterialButton
            {
                Text = LResources.Button.Login,
                Type = MaterialButton.MaterialButtonType.Contained,
                Enabled = false,
                TabIndex = 2,
                AccessibleName = "Sign In button",
                Size = new Size(100, 36)
            };
            buttonPanel.Controls.Add(btnCancel);
            buttonPanel.Controls.Add(btnLogin);
            tableLayout.Controls.Add(buttonPanel, 1, 3);

            // Closing through Cancel leaves IsSubmitted false.
            btnCancel.Click += (s, e) => Close();
            btnLogin.Click += BtnLogin_Click;
        }

        private void InitializeLoadingOverlay()
        {
            // Alpha 128 makes the white overlay about half transparent over the form.
            overlayPanel = new Panel
            {
                Dock = DockStyle.Fill,
                BackColor = Color.FromArgb(128, 255, 255, 255),
                Visible = false
            };
            pictureBoxLoader = new PictureBox
            {
                Size = new Size(48, 48),
                SizeMode = PictureBoxSizeMode.StretchImage,
                Image = Properties.Resources.loading
            };
            // The loader is centred from the current ClientSize. The Resize handler below repeats
            // the same formula whenever the form size changes. For example, a 358-wide client
            // gives (358 - 48) / 2 = 155.
            pictureBoxLoader.Location = new Point(
                (ClientSize.Width - pictureBoxLoader.Width) / 2,
                (ClientSize.Height - pictureBoxLoader.Height) / 2
            );
            overlayPanel.Controls.Add(pictureBoxLoader);
            Controls.Add(overlayPanel);
            // Raises the overlay above tableLayout in z-order so it covers the inputs while
            // visible.
            overlayPanel.BringToFront();

            Resize += (s, e) =>
            {
                pictureBoxLoader.Location = new Point(
                    (ClientSize.Width - pictureBoxLoader.Width) / 2,
                    (ClientSize.Height - pictureBoxLoader.Height) / 2
                );
            };
        }

        /// <summary>
        /// Toggles the overlay and wait cursor and enables or disables every direct child except
        /// the overlay. Disabling tableLayout also makes its nested inputs and buttons unusable,
        /// because a child control is only effectively enabled when its parent is.
        /// </summary>
        private void SetFormLoadingState(bool isLoading)
        {
            overlayPanel.Visible = isLoading;
            this.UseWaitCursor = isLoading;
            // Disable all controls except the overlay
            foreach (Control control in this.Controls)
            {
                if (control != overlayPanel)
                    control.Enabled = !isLoading;
            }
        }

        private void UpdateLoginButtonState()
        {
            // Both fields must contain at least one non-whitespace character. Text made only of
            // spaces keeps the button disabled.
            btnLogin.Enabled = !string.IsNullOrWhiteSpace(txtUsername.Text) && !string.IsNullOrWhiteSpace(txtPassword.Text);
        }

        /// <summary>
        /// This is an async void event handler. The finally block ends the loading state on every
        /// exit, including each early return and the password-reset path.
        /// </summary>
        private async void BtnLogin_Click(object sender, EventArgs e)
        {
            SetFormLoadingState(true);
            try
            {
                // No login request is sent unless the connectivity probe reports success. Its
                // localized message is shown as-is otherwise.
                internetResponse internetRes = await IsInternetConnected();
                if (!internetRes.status)
                {
                    MaterialMessageBox.Show(internetRes.message, LResources.Title.Login,
                            MessageBoxButtons.OK, MessageBoxIcon.Information, true, FlexibleMaterialForm.ButtonsPosition.Right);
                    return;
                }

                // Blocks the request when either field is empty or whitespace, with a fixed
                // English message.
                if (string.IsNullOrWhiteSpace(txtUsername.Text) || string.IsNullOrWhiteSpace(txtPassword.Text))
                {
                    MaterialMessageBox.Show(
                        "Please enter both User ID and Password.",
                        LResources.Title.Login,
                        MessageBoxButtons.OK, MessageBoxIcon.Information, true, FlexibleMaterialForm.ButtonsPosition.Right
                    );
                    return;
                }

                // validateLogin catches its own errors and reports them through the Exception
                // flag, so this await does not rely on the surrounding try to stop failures.
                LoginResponse loginResponse = await validateLogin(txtUsername.Text, txtPassword.Text);
                // Exception is true only when validateLogin hit a catch block. HTTP error statuses
                // arrive with Exception false and are handled by the status branches below.
                if (loginResponse.Exception)
                {
                    MaterialMessageBox.Show(loginResponse.message, LResources.Title.Login,
                                MessageBoxButtons.OK, MessageBoxIcon.Error, true, FlexibleMaterialForm.ButtonsPosition.Right);
                    return;
                }

                if (loginResponse.StatusCode == HttpStatusCode.OK)
                {
                    var languageMap = new Dictionary<string, string>
                    {
                        { "en", "en-US" },
                        { "es", "es-ES" }
                    };
                    // Maps the stored app language to a language tag for the server. "en" gives
                    // "en-US" and "es" gives "es-ES"; any other stored value falls back to
                    // "es-ES".
                    string zoomLang = languageMap.TryGetValue(Settings.Default.appLanguage, out var code)
                                            ? code
                                            : "es-ES";
                    // Only a 200 from the language update leads to storing the profile. On false
                    // nothing is saved, the generic login error is shown, and the finally block
                    // makes the form usable again.
                    bool userLangUpdated = await updateUserLanguageOnLogin(loginResponse.user.contractRef, loginResponse.user.zoomUserId, zoomLang, loginResponse.token);
                    if (userLangUpdated)
                    {
                        Settings.Default.tEmanresu = txtUsername.Text;
                        // tDwp receives the output of AESHelper.Encrypt instead of the typed text.
                        // The other fields are copied from the response unchanged.
                        Settings.Default.tDwp = AESHelper.Encrypt(txtPassword.Text);
                        Settings.Default.tToken = loginResponse.token;
                        Settings.Default.tContRef = loginResponse.user.contractRef;
                        Settings.Default.tTmCustomerId = loginResponse.user.tmCustomerId;
                        Settings.Default.tZoomEmail = loginResponse.user.zoomEmail;
                        Settings.Default.tTimeZone = loginResponse.user.timeZone;
                        Settings.Default.tUserTimeZoneOffset = loginResponse.user.userTimeZoneOffset;
                        Settings.Default.tZoomUserId = loginResponse.user.zoomUserId;
                        Settings.Default.tZoomName = loginResponse.user.zoomFirstName;
                        Settings.Default.tFirstName = loginResponse.user.first_name;
                        Settings.Default.tLastName = loginResponse.user.last_name;
                        Settings.Default.tPMI = loginResponse.user.pmi;
                        Settings.Default.tInternalPlan = loginResponse.user.InternalPlan;
                        Settings.Default.tZoomLanguage = zoomLang;
                        // Trims each name part and joins them with one space. For example " Ana "
                        // and "Ruiz " give "Ana Ruiz".
                        Settings.Default.tDisplayName = loginResponse.user.first_name.Trim() + " " + loginResponse.user.last_name.Trim();
                        // The profile is saved before updatePassword is checked, so it is stored
                        // even when a password reset follows.
                        Settings.Default.Save();
                        // A value of 1 forces a password reset. The inputs, the Login button and
                        // the title-bar Close item are locked while the reset dialog runs.
                        if (loginResponse.user.updatePassword == 1)
                        {
                            txtUsername.Enabled = false;
                            txtPassword.Enabled = false;
                            btnLogin.Enabled = false;
                            EnableMenuItem(GetSystemMenu(Handle, false), SC_CLOSE, MF_GRAYED);

                            // Passes this form to the reset dialog. EnableLoginFormButtons is the
                            // public way to unlock the inputs again.
                            PasswordResetForm passwordResetForm = new PasswordResetForm(loginResponse.user.email, loginResponse.user.contractRef,this);
                            if (passwordResetForm.ShowDialog() == DialogResult.OK)
                            {
                                // If tContRef still holds a value after a successful reset, the
                                // stored profile and typed password are cleared so the user must
                                // sign in again. If it is already empty, the inputs and the Close
                                // item are simply unlocked.
                                if(Settings.Default.tContRef != String.Empty)
                                {
                                    ResetProperties();
                                    txtPassword.Text = "";
                                }
                                else
                                {
                                    txtUsername.Enabled = true;
                                    txtPassword.Enabled = true;
                                    btnLogin.Enabled = true;
                                    EnableMenuItem(GetSystemMenu(Handle, false), SC_CLOSE, MF_ENABLED);
                                }
                                // Returns without setting IsSubmitted, so the form stays open for
                                // a fresh sign-in.
                                return;
                            }
                        }
                        else
                        {
                            // IsSubmitted is set before the one-second pause. During the pause the
                            // overlay is still visible, because the finally block has not run yet.
                            IsSubmitted = true;
                            await Task.Delay(1000);
                            if (ribbon != null)
                            {
                                // The ribbon is refreshed after the settings are saved, so it sees
                                // the new profile.
                                ribbon.UpdateRibbonButtons();
                            }

                            Close();
                        }
                    }
                    else
                    {
                        // The language update returned something other than 200 or failed. No
                        // settings are saved on this path.
                        MaterialMessageBox.Show(LResources.Messages.LoginExceptionMsg, LResources.Title.Login,
                                MessageBoxButtons.OK, MessageBoxIcon.Error, true, FlexibleMaterialForm.ButtonsPosition.Right);
                    }
                }
                else
                {
                    // Only the account-locked message gets its own text. "Invalid credentials."
                    // and any other 401 message show the same LoginError401 text.
                    if(loginResponse.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        if(loginResponse.message == "Invalid credentials.")
                        {
                            MaterialMessageBox.Show(LResources.Messages.LoginError401, LResources.Title.Login,
                                MessageBoxButtons.OK, MessageBoxIcon.Error, true, FlexibleMaterialForm.ButtonsPosition.Right);
                            return;
                        }
                        else if(loginResponse.message == "Account locked due to too many failed login attempts.")
                        {
                            MaterialMessageBox.Show(LResources.Messages.LoginUserlockedError, LResources.Title.Login,
                                MessageBoxButtons.OK, MessageBoxIcon.Error, true, FlexibleMaterialForm.ButtonsPosition.Right);
                            return;
                        }
                        else
                        {
                            MaterialMessageBox.Show(LResources.Messages.LoginError401, LResources.Title.Login,
                                MessageBoxButtons.OK, MessageBoxIcon.Error, true, FlexibleMaterialForm.ButtonsPosition.Right);
                            return;
                        }
                    }
                    if (loginResponse.StatusCode == HttpStatusCode.Forbidden)
                    {
                        MaterialMessageBox.Show(LResources.Messages.LoginError403, LResources.Title.Login,
                                MessageBoxButtons.OK, MessageBoxIcon.Error, true, FlexibleMaterialForm.ButtonsPosition.Right);
                        return;
                    }
                    if (loginResponse.StatusCode == HttpStatusCode.BadRequest)
                    {
                        MaterialMessageBox.Show(LResources.Messages.LoginError400, LResources.Title.Login,
                                MessageBoxButtons.OK, MessageBoxIcon.Error, true, FlexibleMaterialForm.ButtonsPosition.Right);
                        return;
                    }
                    if (loginResponse.StatusCode == HttpStatusCode.InternalServerError)
                    {
                        MaterialMessageBox.Show(LResources.Messages.LoginError500, LResources.Title.Login,
                                MessageBoxButtons.OK, MessageBoxIcon.Error, true, FlexibleMaterialForm.ButtonsPosition.Right);
                        return;
                    }
                    if (loginResponse.StatusCode == HttpStatusCode.GatewayTimeout)
                    {
                        MaterialMessageBox.Show(LResources.Messages.LoginError504, LResources.Title.Login,
                                MessageBoxButtons.OK, MessageBoxIcon.Error, true, FlexibleMaterialForm.ButtonsPosition.Right);
                        return;
                    }

                    // Catches every status without its own branch, such as a 404 or a 503, with
                    // the generic login error.
                    MaterialMessageBox.Show(LResources.Messages.LoginExceptionMsg, LResources.Title.Login,
                                MessageBoxButtons.OK, MessageBoxIcon.Error, true, FlexibleMaterialForm.ButtonsPosition.Right);
                }
            }
            finally
            {
                SetFormLoadingState(false);
            }
        }

        /// <summary>
        /// Posts the trimmed credentials as JSON and turns the outcome into a LoginResponse. It
        /// reports failures through Exception and StatusCode instead of throwing.
        /// </summary>
        public static async Task<LoginResponse> validateLogin(string email, string password)
        {
            LoginResponse returnStatus = new LoginResponse();
            try
            {
                // This sets a process-wide ServicePointManager value, so it also affects other
                // connections made in the process.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                using (HttpClient client = new HttpClient())
                {
                    string url = ApiUriManager.Login;
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    // Both values are trimmed before sending. For example " pw " is posted as
                    // "pw".
                    var data = new { emailOrUsername = email.Trim(), password = password.Trim() };
                    string json = JsonConvert.SerializeObject(data);
                    var content = new StringContent(json, Encoding.UTF8, "application/json");
                    var response = await client.PostAsync(url, content);
                    string responseText = await response.Content.ReadAsStringAsync();
                    Console.WriteLine("Response: " + (int)response.StatusCode);

                    switch (response.StatusCode)
                    {
                        case HttpStatusCode.OK:
                            // Only 200 and 401 bodies are parsed. The other statuses ignore the
                            // body and fill message with a localized text.
                            returnStatus = JsonConvert.DeserializeObject<LoginResponse>(responseText);
                            // StatusCode and Exception are assigned after deserialization, so
                            // whatever the body held for them is overwritten.
                            returnStatus.StatusCode = HttpStatusCode.OK;
                            returnStatus.Exception = false;
                            break;
                        case HttpStatusCode.Unauthorized:
                            returnStatus = JsonConvert.DeserializeObject<LoginResponse>(responseText);
                            returnStatus.StatusCode = HttpStatusCode.Unauthorized;
                            returnStatus.Exception = false;
                            break;
                        case HttpStatusCode.Forbidden:
                            returnStatus.message = LResources.Messages.LoginError403;
                            returnStatus.StatusCode = HttpStatusCode.Forbidden;
                            returnStatus.Exception = false;
                            break;
                        case HttpStatusCode.BadRequest:
                            returnStatus.message = LResources.Messages.LoginError400;
                            returnStatus.StatusCode = HttpStatusCode.BadRequest;
                            returnStatus.Exception = false;
                            break;
                        case HttpStatusCode.InternalServerError:
                            returnStatus.message = LResources.Messages.LoginError500;
                            returnStatus.StatusCode = HttpStatusCode.InternalServerError;
                            returnStatus.Exception = false;
                            break;
                        case HttpStatusCode.GatewayTimeout:
                            returnStatus.message = LResources.Messages.LoginError504;
                            returnStatus.StatusCode = HttpStatusCode.GatewayTimeout;
                            returnStatus.Exception = false;
                            break;
                        default:
                            // Builds the message from the localized prefix, the numeric code and
                            // the reason phrase. For example a 404 gives "<UnexpectedError> 404
                            // Not Found".
                            returnStatus.message = $"{LResources.Messages.UnexpectedError} {(int)response.StatusCode} {response.ReasonPhrase}";
                            returnStatus.StatusCode = response.StatusCode;
                            returnStatus.Exception = false;
                            break;
                    }
                }
            }
            catch (SocketException)
            {
                // Each transport failure below maps to ServiceUnavailable with Exception true. The
                // catches run in order, so a more specific type is matched before the general
                // Exception.
                returnStatus.message = LResources.Messages.SocketExceptionMsg;
                returnStatus.StatusCode = HttpStatusCode.ServiceUnavailable;
                returnStatus.Exception = true;
            }
            catch (WebException)
            {
                returnStatus.message = LResources.Messages.WebExceptionMsg;
                returnStatus.StatusCode = HttpStatusCode.ServiceUnavailable;
                returnStatus.Exception = true;
            }
            catch (HttpRequestException excp)
            {
                returnStatus.message = "Network error: " + excp.Message;
                returnStatus.StatusCode = HttpStatusCode.ServiceUnavailable;
                returnStatus.Exception = true;
            }
            catch (TimeoutException excp)
            {
                returnStatus.message = "Network error: " + excp.Message;
                returnStatus.StatusCode = HttpStatusCode.ServiceUnavailable;
                returnStatus.Exception = true;
            }
            catch (Exception excp)
            {
                // Any other failure, including a JSON parse error or a TaskCanceledException from
                // an HttpClient timeout, lands here and reports InternalServerError with Exception
                // true.
                returnStatus.message = "An error occurred during login: " + excp.Message;
                returnStatus.StatusCode = HttpStatusCode.InternalServerError;
                returnStatus.Exception = true;
            }

            return returnStatus;
        }

        /// <summary>
        /// Unlocks the inputs and the Login button. The title-bar Close item is left as it is.
        /// </summary>
        public void EnableLoginFormButtons()
        {
            txtUsername.Enabled = true;
            txtPassword.Enabled = true;
            btnLogin.Enabled = true;
        }

        /// <summary>
        /// Writes empty, zero or false into every t* field that a successful login fills, then
        /// saves. appLanguage is left unchanged.
        /// </summary>
        private void ResetProperties()
        {
            Settings.Default.tEmanresu = string.Empty;
            Settings.Default.tDwp = string.Empty;
            Settings.Default.tToken = string.Empty;
            Settings.Default.tContRef = string.Empty;
            Settings.Default.tTmCustomerId = 0;
            Settings.Default.tZoomEmail = string.Empty;
            Settings.Default.tTimeZone = string.Empty;
            Settings.Default.tZoomUserId = string.Empty;
            Settings.Default.tZoomName = string.Empty;
            Settings.Default.tUserTimeZoneOffset = 0;
            Settings.Default.tPMI = 0;
            Settings.Default.tFirstName = string.Empty;
            Settings.Default.tLastName = string.Empty;
            Settings.Default.tInternalPlan = false;
            Settings.Default.tDisplayName = string.Empty;
            Settings.Default.tZoomLanguage = string.Empty;
            Settings.Default.Save();
        }

        /// <summary>
        /// On first run, when no language is stored, "es" is saved as the default. This guarantees
        /// SwitchLanguage receives a non-null code.
        /// </summary>
        private void InitializeLanguage()
        {
            string langCode = Settings.Default.appLanguage;
            if (string.IsNullOrEmpty(langCode))
            {
                langCode = "es";
                Settings.Default.appLanguage = langCode;
                Settings.Default.Save();
            }
            SwitchLanguage(langCode);
        }

        /// <summary>
        /// Maps "es" to "es-MX", "en" to "en-US" and anything else to "es-MX", ignoring case. The
        /// code must not be null because ToLower is called on it.
        /// </summary>
        private void SwitchLanguage(String Code)
        {
            String languageCode = string.Empty;
            switch (Code.ToLower())
            {
                case "es":
                    languageCode = "es-MX";
                    break;
                case "en":
                    languageCode = "en-US";
                    break;
                default:
                    languageCode = "es-MX";
                    break;
            }

            CultureInfo culture = new CultureInfo(languageCode);
            // Only the current thread's culture changes, so lookups made later on this thread use
            // the new language.
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
            // The lowercased input is stored even when it was unknown. For example "FR" is saved
            // as "fr" while the culture becomes es-MX, and the login language map later turns "fr"
            // into "es-ES".
            Settings.Default.appLanguage = Code.ToLower();
            Settings.Default.Save();

            // Invalidate followed by Update forces an immediate repaint of each container instead
            // of waiting for the next paint message.
            this.buttonPanel.Invalidate();
            this.buttonPanel.Update();

            this.tableLayout.Invalidate();
            this.tableLayout.Update();

            this.Invalidate();
            this.Update();

            // Reapplies every visible text under the new culture, because SetupUI set them under
            // the old one.
            UpdateUI();
        }

        private void UpdateUI()
        {
            Text = LResources.Title.Videoconferencia;
            lblLogin.Text = LResources.Title.Login;
            txtUsername.Hint = LResources.Label.UserID;
            txtPassword.Hint = LResources.Label.Password;
            btnLogin.Text = LResources.Button.Login;
            btnCancel.Text = LResources.Button.Cancel;
        }

        /// <summary>
        /// Never throws. status is true only when the HEAD probe succeeds; a failure or an
        /// exception gives false with the no-internet message.
        /// </summary>
        public static async Task<internetResponse> IsInternetConnected()
        {
            internetResponse response = new internetResponse();
            try
            {
                // The probe target comes from the internetCheckUrl setting.
                bool hasInternetAccess = await IsUrlReachable(Settings.Default.internetCheckUrl);
                if(hasInternetAccess)
                {
                    response.status = true;
                    response.message = LResources.Messages.HasInternetAccess;
                }
                else
                {
                    response.status = false;
                    response.message = LResources.Messages.NoInternetAccessMsg;
                }
            }
            catch(Exception)
            {
                response.status = false;
                response.message = LResources.Messages.NoInternetAccessMsg;
            }
            return response;
        }

        /// <summary>
        /// Sends a HEAD request with a 5-second timeout and returns true for any 2xx status. Any
        /// other status, a timeout (TaskCanceledException) or any other error returns false.
        /// </summary>
        private static async Task<bool> IsUrlReachable(string url)
        {
            try
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                using (var httpClient = new HttpClient())
                {
                    httpClient.Timeout = TimeSpan.FromSeconds(5);
                    var request = new HttpRequestMessage(HttpMethod.Head, url);
                    var response = await httpClient.SendAsync(request);
                    return response.IsSuccessStatusCode;
                }
            }
            catch (HttpRequestException) { }
            catch (TaskCanceledException) { }
            catch (Exception) { }
            return false;
        }

        /// <summary>
        /// Posts contractRef, zoomUserId and language as JSON. Only a 200 returns true; other
        /// success codes such as 201 or 204, and every exception, return false.
        /// </summary>
        public static async Task<bool> updateUserLanguageOnLogin(string conRef, string zoomUId, string appLanguage, string token)
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            // With UseDefaultCredentials false, the handler does not send the current Windows
            // credentials with the request.
            using (HttpClientHandler handler = new HttpClientHandler { UseDefaultCredentials = false })
            using (HttpClient client = new HttpClient(handler))
            {
                try
                {
                    string url = ApiUriManager.UpdateUserLanguage;
                    var data = new updateUserLanguage { contractRef = conRef, zoomUserId = zoomUId, language = appLanguage };
                    string json = JsonConvert.SerializeObject(data);
                    var content = new StringContent(json, Encoding.UTF8, "application/json");
                    var request = new HttpRequestMessage(HttpMethod.Post, url)
                    {
                        Content = content
                    };

                    // The token goes into the authorization header unchanged, with no scheme
                    // prefix. A null token is sent as an empty header value.
                    request.Headers.Add("authorization", token ?? "");
                    // ConfigureAwait(false) lets this method continue off the UI thread. The
                    // caller's own await still resumes on the UI thread, because it has no
                    // ConfigureAwait.
                    var response = await client.SendAsync(request).ConfigureAwait(false);
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Disposes the components container only when it exists and disposal is explicit, then
        /// lets the base form release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets the base layout values. The 358x259 client size here is replaced by the Size
        /// assignment in SetupMaterialSkin.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(358, 259);
            this.Name = "LoginForm";
            this.Text = "LoginForm";
            this.ResumeLayout(false);
        }
    }
}

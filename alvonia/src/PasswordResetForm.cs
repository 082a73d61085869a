/*
 * Shows a modal form with two masked password boxes and posts the new password, together with the
 * contract reference and email given by the caller, to the service's password endpoint. Validation
 * runs locally first, and the request carries the stored session token. Only a 200 answer counts
 * as success: the service's message is shown, the login form's inputs are enabled again and the
 * form closes with DialogResult.OK. Any other status or any exception leaves the form open for
 * another try.
 */
using MaterialSkin.Controls;
using Newtonsoft.Json;
using System;
using System.Drawing;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using alvonia.Properties;

namespace alvonia
{
    /// <summary>
    /// The forced password change that LoginForm opens when the service asks for one. On success
    /// the login form's inputs are enabled again, so the user can sign in with the new password.
    /// </summary>
    public class PasswordResetForm : MaterialForm
    {
        private readonly string email;
        private readonly string contractRef;
        private readonly LoginForm loginForm;
        private MaterialTextBox2 txtNewPassword;
        private MaterialTextBox2 txtConfirmPassword;
        private MaterialButton btnSave;
        private MaterialButton btnCancel;

        public PasswordResetForm(string email, string contractRef, LoginForm loginForm)
        {
            this.email = email;
            this.contractRef = contractRef;
            this.loginForm = loginForm;
            // Registers the form with the shared MaterialSkin manager so it takes the
            // application's theme.
            MaterialSkin.MaterialSkinManager.Instance.AddFormToManage(this);
            Text = LResources.Title.PasswordReset;
            Size = new Size(400, 260);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;

            txtNewPassword = new MaterialTextBox2 { Hint = LResources.Label.NewPassword, UseSystemPasswordChar = true, Dock = DockStyle.Top };
            txtConfirmPassword = new MaterialTextBox2 { Hint = LResources.Label.ConfirmPassword, UseSystemPasswordChar = true, Dock = DockStyle.Top };
            btnCancel = new MaterialButton { Text = LResources.Button.Cancel, Type = MaterialButton.MaterialButtonType.Outlined, Size = new Size(100, 36) };
            btnSave = new MaterialButton { Text = LResources.Button.Done, Type = MaterialButton.MaterialButtonType.Contained, Size = new Size(100, 36) };
            var buttonPanel = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            buttonPanel.Controls.AddRange(new Control[] { btnCancel, btnSave });
            // Top-docked controls are laid out from the last in the collection to the first, so
            // this order puts the new password at the top, the confirmation below it and the
            // buttons last.
            Controls.AddRange(new Control[] { buttonPanel, txtConfirmPassword, txtNewPassword });

            btnCancel.Click += (s, e) => { DialogResult = DialogResult.Cancel; Close(); };
            btnSave.Click += BtnSave_Click;
        }

        private async void BtnSave_Click(object sender, EventArgs e)
        {
            // Checks run in order: an empty or whitespace-only box is reported before a mismatch,
            // so two boxes of spaces give PasswordRequired. The comparison below is ordinal and
            // case-sensitive.
            if (string.IsNullOrWhiteSpace(txtNewPassword.Text) || string.IsNullOrWhiteSpace(txtConfirmPassword.Text))
            {
                ShowMessage(LResources.Messages.PasswordRequired, MessageBoxIcon.Information);
                return;
            }
            if (txtNewPassword.Text != txtConfirmPassword.Text)
            {
                ShowMessage(LResources.Messages.PasswordMismatch, MessageBoxIcon.Information);
                return;
            }

            // Disabled while the request is in flight so a second click cannot send it twice; the
            // finally block turns it back on whatever the outcome.
            btnSave.Enabled = false;
            try
            {
                var data = new passwordResetPayload { contractRef = contractRef, email = email, password = txtNewPassword.Text };
                using (var client = new HttpClient())
                using (var request = new HttpRequestMessage(HttpMethod.Post, ApiUriManager.ResetPassword))
                {
                    request.Content = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");
                    // The token goes as the bare header value, with no scheme in front of it.
                    request.Headers.Add("authorization", Settings.Default.tToken ?? "");
                    var response = await client.SendAsync(request);
                    string responseText = await response.Content.ReadAsStringAsync();
                    // Any status other than exactly 200, including other 2xx codes, is shown as an
                    // error; a 403 gives "Unexpected error: 403 Forbidden" in English.
                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        ShowMessage($"{LResources.Messages.UnexpectedError} {(int)response.StatusCode} {response.ReasonPhrase}", MessageBoxIcon.Error);
                        return;
                    }
                    // A body that is not the expected JSON throws here and lands in the catch
                    // below, even though the service answered 200.
                    ShowMessage(JsonConvert.DeserializeObject<passwordResetRes>(responseText).message, MessageBoxIcon.Information);
                    // The login form is enabled before this form closes, so the user comes back to
                    // usable inputs.
                    loginForm.EnableLoginFormButtons();
                    DialogResult = DialogResult.OK;
                    Close();
                }
            }
            catch (Exception ex)
            {
                // Every failure, network or parsing, is logged in full but shown to the user with
                // the same network message.
                LogHelper.WriteLog($"Password reset Exception: {ex}");
                ShowMessage(LResources.Messages.WebExceptionMsg, MessageBoxIcon.Error);
            }
            finally
            {
                btnSave.Enabled = true;
            }
        }

        private void ShowMessage(string message, MessageBoxIcon icon)
        {
            MaterialMessageBox.Show(message, LResources.Title.PasswordReset, MessageBoxButtons.OK, icon, true, FlexibleMaterialForm.ButtonsPosition.Right);
        }
    }
}

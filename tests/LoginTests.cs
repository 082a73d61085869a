using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using alvonia;
using alvonia.Properties;
using MaterialSkin.Controls;
using Xunit;

namespace tests
{
    public class LoginTests : IDisposable
    {
        private readonly Service service = new Service();

        public void Dispose() => service.Dispose();

        [Theory]
        [InlineData("en", "en-US")]
        [InlineData("es", "es-ES")]
        public void SignInStoresTheSessionAndSendsTheMeetingLanguage(string appLanguage, string meetingLanguage)
        {
            Settings.Default.appLanguage = appLanguage;
            Ui.Run(() =>
            {
                // The form is made, shown and signed in on the UI thread. Pump keeps messages
                // flowing until the form hides itself after a successful sign-in, or throws after
                // 30 seconds.
                var form = new LoginForm(new Ribbon1());
                form.Show();
                Ui.SignIn(form, "ana.garcia@example.com", "Agenda-2026");
                Ui.Pump(() => !form.Visible);
                Assert.True(form.IsSubmitted);
            });

            Assert.NotEqual("", Settings.Default.tToken);
            Assert.Equal("CR-101", Settings.Default.tContRef);
            Assert.Equal(8123456789, Settings.Default.tPMI);
            Assert.True(Settings.Default.tInternalPlan);
            Assert.Equal("Ana García", Settings.Default.tDisplayName);
            Assert.NotEqual("", Settings.Default.tDwp);
            Assert.DoesNotContain("Agenda-2026", Settings.Default.tDwp);
            Assert.Equal(meetingLanguage, (string)service.User("ana.garcia@example.com")["language"]);
        }

        [Fact]
        public async Task ValidateLoginAnswersWrongPasswordLockoutBadRequestAndNoService()
        {
            // The same user is used throughout. The first two wrong passwords get Invalid
            // credentials, and the third locks the account, so even the right password that
            // follows is refused with the lockout message.
            var wrong = await LoginForm.validateLogin("ana.garcia@example.com", "wrong");
            Assert.Equal(HttpStatusCode.Unauthorized, wrong.StatusCode);
            Assert.Equal("Invalid credentials.", wrong.message);

            await LoginForm.validateLogin("ana.garcia@example.com", "wrong");
            var third = await LoginForm.validateLogin("ana.garcia@example.com", "wrong");
            var right = await LoginForm.validateLogin("ana.garcia@example.com", "Agenda-2026");
            foreach (var locked in new[] { third, right })
            {
                Assert.Equal(HttpStatusCode.Unauthorized, locked.StatusCode);
                Assert.Equal("Account locked due to too many failed login attempts.", locked.message);
            }

            // A whitespace-only password must get 400 with the add-in's own LoginError400 text,
            // and must be reported as a server answer, not as an exception.
            var blank = await LoginForm.validateLogin("ana.garcia@example.com", "   ");
            Assert.Equal(HttpStatusCode.BadRequest, blank.StatusCode);
            Assert.Equal(LResources.Messages.LoginError400, blank.message);
            Assert.False(blank.Exception);

            // Both URLs now point at port 1 on the loopback, where the test expects nothing to
            // listen. The call must come back as an exception with 503, and the internet check
            // must report no connection.
            Settings.Default["apiBaseUrl"] = Settings.Default["internetCheckUrl"] = "http://127.0.0.1:1/";
            var offline = await LoginForm.validateLogin("ana.garcia@example.com", "Agenda-2026");
            Assert.True(offline.Exception);
            Assert.Equal(HttpStatusCode.ServiceUnavailable, offline.StatusCode);
            Assert.False((await LoginForm.IsInternetConnected()).status);
        }

        [Fact]
        public void ForcedPasswordChangeWipesTheSessionAndTheNewPasswordSignsIn()
        {
            bool inputsLocked = false;
            var messages = new List<string>();
            Ui.Run(() =>
            {
                // No ribbon is passed here. The Answer timer fills the reset form when it shows,
                // first recording whether the username box was disabled at that moment, and it
                // closes and counts the message box.
                var form = new LoginForm(null);
                form.Show();
                using (Ui.Answer<PasswordResetForm>(reset =>
                {
                    inputsLocked = !Ui.Field<MaterialTextBox2>(form, "txtUsername").Enabled;
                    Ui.Field<MaterialTextBox2>(reset, "txtNewPassword").Text = "Nueva-2027";
                    Ui.Field<MaterialTextBox2>(reset, "txtConfirmPassword").Text = "Nueva-2027";
                    Ui.Field<MaterialButton>(reset, "btnSave").PerformClick();
                }, messages))
                {
                    Ui.SignIn(form, "luis.mora@example.com", "Temporal-1");
                    // Waits for the whole change to finish: one message box closed, the session
                    // token wiped and the inputs enabled again. The using then stops the timer
                    // before the second sign-in.
                    Ui.Pump(() => messages.Count == 1 && Settings.Default.tToken == "" && Ui.Field<MaterialTextBox2>(form, "txtUsername").Enabled);
                }

                Assert.Equal("", Settings.Default.tContRef);
                Assert.Equal("Nueva-2027", (string)service.User("luis.mora@example.com")["password"]);
                Assert.Equal(0, (int)service.User("luis.mora@example.com")["updatePassword"]);

                // Signing in with the new password must now complete and store this user's
                // contract reference, CR-102.
                Ui.SignIn(form, "luis.mora@example.com", "Nueva-2027");
                Ui.Pump(() => !form.Visible);
                Assert.True(form.IsSubmitted);
            });
            // Checked after the UI thread has returned, from the value the answer recorded while
            // the reset form was showing.
            Assert.True(inputsLocked);
            Assert.Equal("CR-102", Settings.Default.tContRef);
        }
    }
}

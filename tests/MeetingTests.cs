using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;
using alvonia;
using alvonia.Properties;
using Newtonsoft.Json.Linq;
using Xunit;

namespace tests
{
    public class MeetingTests : IDisposable
    {
        private readonly Service service = new Service();
        /// <summary>
        /// The console from before the test. Dispose restores it, so that later tests don't write
        /// into this test's buffer.
        /// </summary>
        private readonly TextWriter console = Console.Out;
        private readonly StringWriter output = new StringWriter();

        /// <summary>
        /// TextWriter.Synchronized serializes writes that come from any thread into the one buffer
        /// that Schedule reads.
        /// </summary>
        public MeetingTests() => Console.SetOut(TextWriter.Synchronized(output));

        public void Dispose()
        {
            Console.SetOut(console);
            service.Dispose();
        }

        /// <summary>
        /// Signs in as the internal-plan user through LoginForm, which sets the UI language from
        /// appLanguage, then opens the schedule form from the ribbon, fills it as the user would and
        /// presses Done. Returns the appointment lines that the Outlook stand-in printed.
        /// </summary>
        private string[] Schedule(Action<MeetingSchedulerForm> fill)
        {
            string[] appointment = null;
            Ui.Run(() =>
            {
                var ribbon = new Ribbon1();
                var login = new LoginForm(ribbon);
                login.Show();
                Ui.SignIn(login, "ana.garcia@example.com", "Agenda-2026");
                Ui.Pump(() => !login.Visible);

                // The answering timer must be running when the ribbon handler opens the form, so
                // the handler is called inside the using. The timer is disposed once that call
                // returns.
                using (Ui.Answer<MeetingSchedulerForm>(form =>
                {
                    Ui.Field<TextBox>(form, "txtMeetingTitle").Text = "Revisión";
                    var zones = Ui.Field<ComboBox>(form, "cmbTimezone");
                    // FindStringExact gives -1 when no item matches, which would leave no zone
                    // selected rather than fail at this point.
                    zones.SelectedIndex = zones.FindStringExact("America/New_York");
                    Ui.Field<CheckBox>(form, "chkRecurringMeeting").Checked = true;
                    fill(form);
                    Ui.Field<Button>(form, "btnSave").PerformClick();
                }))
                    ribbon.OnScheduleMeetingClick(null);
                Ui.Pump(() => output.ToString().Contains("Outlook: appointment displayed"));
                appointment = output.ToString().Split('\n').SkipWhile(l => !l.StartsWith("Outlook: appointment saved")).Select(l => l.Trim()).ToArray();
            });
            return appointment;
        }

        [Fact]
        public void WeeklyMeetingReachesTheServiceAndTheAppointmentWithItsDaysAndOptions()
        {
            // Captured inside fill, so that its value can be compared after the form has gone.
            DateTimePicker end = null;
            // English UI. The monthly test keeps the es that Service sets.
            Settings.Default.appLanguage = "en";
            var appointment = Schedule(form =>
            {
                // The value 2 must reach the service as recurrence type 2 and the appointment as
                // olRecursWeekly.
                Ui.Field<ComboBox>(form, "cmbRecurrence").SelectedValue = 2;
                // Only Monday and Wednesday end up checked. Counting Sunday as 1, the service gets
                // 2,4. Outlook's flags 2|8 = 10 print as olMonday, olWednesday.
                foreach (var day in new[] { "chkSun", "chkMon", "chkTue", "chkWed", "chkThu", "chkFri", "chkSat" })
                    Ui.Field<CheckBox>(form, day).Checked = day == "chkMon" || day == "chkWed";
                // Index 1 of the repeat list must arrive as an interval of 2.
                Ui.Field<ComboBox>(form, "cmbRepeatEvery").SelectedIndex = 1;
                Ui.Field<CheckBox>(form, "chkHostVideo").Checked = true;
                Ui.Field<CheckBox>(form, "chkParticipantVideo").Checked = false;
                Ui.Field<CheckBox>(form, "chkJoinBeforeHost").Checked = false;
                end = Ui.Field<DateTimePicker>(form, "dtpEndDate");
            });

            JObject meeting = service.Server.Meetings.Single();
            Assert.Equal(8, (int)meeting["type"]);
            Assert.Equal("America/New_York", (string)meeting["timezone"]);
            var settings = meeting["settings"];
            Assert.True((bool)settings["host_video"]);
            Assert.False((bool)settings["participant_video"]);
            Assert.False((bool)settings["join_before_host"]);
            Assert.True((bool)settings["waiting_room"]);
            var recurrence = meeting["recurrence"];
            Assert.Equal(2, (int)recurrence["type"]);
            Assert.Equal("2,4", (string)recurrence["weekly_days"]);
            Assert.Equal(2, (int)recurrence["repeat_interval"]);
            Assert.Equal(end.Value.ToString("yyyy-MM-ddTHH:mm:ss"), (string)recurrence["end_date_time"]);

            Assert.Contains("Subject: Revisión", appointment);
            // The service gets the IANA id, while the appointment carries the Windows id, which
            // the zone folder from ServeWindowsTimeZones lets TimeZoneInfo find.
            Assert.Contains("StartTimeZone: Eastern Standard Time", appointment);
            Assert.Contains("Location: " + (string)meeting["joinURL"], appointment);
            Assert.Contains("Recurrence.RecurrenceType: olRecursWeekly", appointment);
            Assert.Contains("Recurrence.DayOfWeekMask: olMonday, olWednesday", appointment);
            Assert.Contains("Recurrence.Interval: 2", appointment);
            Assert.Contains("Recurrence.PatternEndDate: " + end.Value.ToString("MM/dd/yyyy HH:mm:ss"), appointment);
        }

        [Fact]
        public void MonthlyMeetingOnTheNthWeekdayReachesTheServiceAndTheAppointment()
        {
            var appointment = Schedule(form =>
            {
                // Value 3 with the week-of-month choice: week -1 and weekday 5 must pass through
                // unchanged and monthly_day stays 0. Outlook gets Instance -1, and weekday 5
                // (counting Sunday as 1) as olThursday.
                Ui.Field<ComboBox>(form, "cmbRecurrence").SelectedValue = 3;
                Ui.Field<RadioButton>(form, "rbMonthWeek").Checked = true;
                Ui.Field<ComboBox>(form, "cmbMonthWeek").SelectedValue = -1;
                Ui.Field<ComboBox>(form, "cmbMonthWeekDay").SelectedValue = 5;
            });

            var recurrence = service.Server.Meetings.Single()["recurrence"];
            Assert.Equal(3, (int)recurrence["type"]);
            Assert.Equal(-1, (int)recurrence["monthly_week"]);
            Assert.Equal(5, (int)recurrence["monthly_week_day"]);
            Assert.Equal(0, (int)recurrence["monthly_day"]);
            Assert.Contains("Recurrence.RecurrenceType: olRecursMonthNth", appointment);
            Assert.Contains("Recurrence.Instance: -1", appointment);
            Assert.Contains("Recurrence.DayOfWeekMask: olThursday", appointment);
        }

        [Fact]
        public void AnEmptyTitleSendsNothing()
        {
            // A non-empty token, so that the check rests on the blank title and not on a missing
            // session.
            Settings.Default.tToken = "a stored session";
            Ui.Run(() =>
            {
                var form = new MeetingSchedulerForm();
                form.Show();
                Ui.Field<TextBox>(form, "txtMeetingTitle").Text = "  ";
                Ui.Field<Button>(form, "btnSave").PerformClick();
                // One pass of the message loop lets the click's work run. The form must still be
                // showing afterwards, and it is closed here so it doesn't stay open after the
                // test.
                Application.DoEvents();
                Assert.True(form.Visible);
                form.Close();
            });
            Assert.Empty(service.Server.Meetings);
        }

        [Fact]
        public async Task TimeZonesFallBackToUtcWithoutAValidSession()
        {
            // Service leaves tToken empty, so the first call has no token and gets 400, while an
            // unknown token gets 401. Both must fall back to a single UTC zone.
            var withoutToken = await MeetingSchedulerForm.LoadTimeZone();
            Settings.Default.tToken = "unknown";
            var unknownToken = await MeetingSchedulerForm.LoadTimeZone();

            Assert.Equal(HttpStatusCode.BadRequest, withoutToken.StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, unknownToken.StatusCode);
            foreach (var zones in new[] { withoutToken, unknownToken })
                Assert.Equal("UTC", zones.timeZoneArray.Single().timezoneName);
        }
    }
}

/*
 * Collects a video meeting's details in a Windows Forms dialog, posts them as JSON to a scheduling
 * web API and, on success, opens a matching Outlook appointment. The constructor pings a host, may
 * switch the thread culture and blocks on a timezone download before SetupForm builds the
 * controls, so every handler assumes SetupForm has run. The recurrence box, recurrence list,
 * interval list and start and end pickers drive a chain of handlers. These handlers show or hide
 * rows, push the security and options blocks down by a per-type offset and keep the end date at
 * least one interval past the start. The controls are the shared state: the save handler and the
 * Outlook step read them directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Net;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Globalization;
using TimeZoneConverter;
using System.Threading;

namespace alvonia
{
    /// <summary>
    /// Holds both the dialog and static HTTP and connectivity helpers; those helpers take the
    /// token, names and ping host from the application settings rather than from the form.
    /// </summary>
    public class MeetingSchedulerForm : Form
    {
        /// <summary>
        /// Blue strip 50 pixels high that holds Cancel, the title and Done; contentPanel starts
        /// right below it at y 50.
        /// </summary>
        private Panel headerPanel;
        private Panel contentPanel;
        private TextBox txtMeetingTitle;
        private ComboBox cmbTimezone;
        private ComboBox cmbStartHour;
        private ComboBox cmbStartMinute;
        private ComboBox cmbDurationHour;
        private ComboBox cmbDurationMinute;
        private ComboBox cmbRecurrence;
        private ComboBox cmbRepeatEvery;
        private ComboBox cmbMonthDay;
        private ComboBox cmbMonthWeek;
        private ComboBox cmbMonthWeekDay;
        private RadioButton rbMonthDay;
        private RadioButton rbMonthWeek;
        private DateTimePicker dtpStartDate;
        private DateTimePicker dtpEndDate;
        private CheckBox chkHostVideo;
        private CheckBox chkParticipantVideo;
        private CheckBox chkRecurringMeetingchkRecurring;
        private CheckBox chkSun, chkMon, chkTue, chkWed, chkThu, chkFri, chkSat;
        private CheckBox chkRecurringMeeting, chkUsePMI, chkJoinBeforeHost;
        private DateTime utcStartTime;
        private TextBox txtPassword;
        private Button btnCancel, btnSave;
        private Label lblTitle, lblMeetingTitle, lblRecurrence, lblRecurringMeeting,
                      lblRepeatEvery, lblOccursOn, lblSun, lblMon, lblTue, lblWed, lblThu, lblFri, lblSat,
                      lblMonthDay, lblMonthWeek, lblEndDate, lblSecurity, lblPasscode, lblMeetingOptions,
                      lblWaitingRoom, lblHostVideo, lblParticipantVideo, lblAutoRecording,
                      lblDateTime, lblTimezone, lblStart, lblDuration, lblDays, lblWeeks, lblOfTheMonth, lblMonths, lblOfTheMonthWeek,
                      lblPasscodeInfo, lblUsePMI, lblJoinBeforeHost;
        /// <summary>
        /// The whole timezone response loaded in the constructor; when the download fails in any
        /// way it is a one-entry UTC list rather than null.
        /// </summary>
        private timeZone timeZoneData;
        /// <summary>
        /// The list bound to cmbTimezone, so an index in this list is also a combo index; SetupForm
        /// relies on that when it uses FindIndex to select the saved zone.
        /// </summary>
        private List<TimeZoneArray> timeZones;
        private string defaultTimezoneName; // No default timezone initially
        private int defaultTimezoneOffset;
        /// <summary>
        /// Stays null in the shown code; Dispose disposes it only when something has filled it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// GDI call that builds a rectangle region with elliptical corners; the returned handle has
        /// to be freed with DeleteObject once the region is copied.
        /// </summary>
        [DllImport("Gdi32.dll", EntryPoint = "CreateRoundRectRgn")]
        private static extern IntPtr CreateRoundRectRgn(
int nLeftRect, int nTopRect, int nRightRect, int nBottomRect, int nWidthEllipse, int nHeightEllipse);
        [DllImport("Gdi32.dll", EntryPoint = "DeleteObject")]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Order matters: InitializeComponent runs first, then a connectivity ping. When the ping
        /// fails the constructor returns before the timezone download and SetupForm, so the form
        /// keeps only its designer defaults and a red toast shows the ping message.
        /// </summary>
        public MeetingSchedulerForm()
        {
            InitializeComponent();
            internetResponse internetStatus = IsInternetConnected();
            if (!internetStatus.status)
            {
                ShowToasterMessage(internetStatus.message, Color.Red);
                return;
            }
            // The saved language is applied only when the UI culture and the formatting culture
            // differ; when they match, both stay as the system set them. An invalid culture name
            // throws, lands in the catch and is only logged.
            string appLanguage = alvonia.Properties.Settings.Default.appLanguage;
            string uiCultureName = CultureInfo.CurrentUICulture.Name;
            string cultureName = CultureInfo.CurrentCulture.Name;
            if (uiCultureName != cultureName)
            {
                try
                {
                    CultureInfo culture = new CultureInfo(appLanguage);
                    Thread.CurrentThread.CurrentCulture = culture;
                    Thread.CurrentThread.CurrentUICulture = culture;
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog($"set culture Exception: {ex}");
                }
            }
            // Blocks the UI thread until the timezone request ends. This does not deadlock,
            // because every await inside LoadTimeZone uses ConfigureAwait(false), so its
            // continuations never need this thread.
            timeZoneData = LoadTimeZone().GetAwaiter().GetResult();
            timeZones = timeZoneData.timeZoneArray;
            SetupForm();
        }

        private void SetupForm()
        {
            // Any exception skips everything after it in this block. A missing icon file at the
            // fixed path below is only logged, so the form still gets its panels and controls.
            try
            {
                Text = LResources.Title.Videoconferencia;
                // This height is temporary: the recurrence handlers reset the form to 590 plus an
                // offset whenever they run.
                Width = 520;
                Height = 750;
                FormBorderStyle = FormBorderStyle.FixedDialog;
                StartPosition = FormStartPosition.CenterScreen;
                MaximizeBox = false;
                try { Icon = new Icon("C:/Program Files/Weldavex/ZalneRia/Images/Logo.ico"); }
                catch (Exception ex) { LogHelper.WriteLog($"SetupForm Icon Exception: {ex}"); }
                headerPanel = new Panel
                {
                    BackColor = Color.FromArgb(0, 132, 192),
                    Height = 50,
                    Width = 500,
                    Location = new Point(0, 0)
                };


                btnCancel = new Button
                {
                    Text = LResources.Button.Cancel,
                    ForeColor = Color.White,
                    BackColor = Color.Transparent,
                    FlatStyle = FlatStyle.Flat,
                    Location = new Point(10, 15),
                    Size = new Size(80, 20),
                    Cursor = Cursors.Hand
                };
                btnCancel.FlatAppearance.BorderSize = 0;
                btnCancel.FlatAppearance.MouseOverBackColor = Color.Transparent;
                btnCancel.Click += BtnCancel_Click;

                lblMeetingTitle = new Label
                {
                    Text = LResources.Title.ScheduleMeeting,
                    ForeColor = Color.White,
                    Font = new Font("MTN Brighter Sans", 12, FontStyle.Bold),
                    Location = new Point(100, 15),
                    Size = new Size(300, 20),
                    TextAlign = ContentAlignment.MiddleCenter
                };

                btnSave = new Button
                {
                    Text = LResources.Button.Done,
                    ForeColor = Color.White,
                    BackColor = Color.Transparent,
                    FlatStyle = FlatStyle.Flat,
                    Location = new Point(410, 15),
                    Size = new Size(80, 20),
                    Cursor = Cursors.Hand
                };
                btnSave.FlatAppearance.BorderSize = 0;
                btnSave.FlatAppearance.MouseOverBackColor = Color.Transparent;
                btnSave.Click += BtnSave_Click;

                headerPanel.Controls.Add(btnCancel);
                headerPanel.Controls.Add(lblMeetingTitle);
                headerPanel.Controls.Add(btnSave);

                // AutoScroll is off, so rows pushed down by AdjustControlPositions stay visible
                // only because the recurrence handlers grow this panel and the form by the same
                // offset.
                contentPanel = new Panel
                {
                    AutoScroll = false,
                    Location = new Point(0, 50),
                    Size = new Size(500, 540),
                    BackColor = Color.White
                };

                lblTitle = new Label
                {
                    Text = LResources.Title.MeetingTitle,
                    Font = new Font("MTN Brighter Sans", 10, FontStyle.Bold),
                    BackColor = Color.FromArgb(229, 229, 229),
                    Size = new Size(500, 25),
                    Location = new Point(0, 0),
                    TextAlign = ContentAlignment.MiddleLeft,
                    Padding = new Padding(15, 0, 0, 0)
                };
                txtMeetingTitle = new TextBox { Location = new Point(15, 30), Size = new Size(470, 30), BorderStyle = BorderStyle.FixedSingle };

                lblDateTime = new Label
                {
                    Text = LResources.Title.DateTimeTitle,
                    Font = new Font("MTN Brighter Sans", 10, FontStyle.Bold),
                    BackColor = Color.FromArgb(229, 229, 229),
                    Size = new Size(500, 25),
                    Location = new Point(0, 80),
                    TextAlign = ContentAlignment.MiddleLeft,
                    Padding = new Padding(15, 0, 0, 0)
                };

                lblTimezone = new Label
                {
                    Text = LResources.Label.TimeZone,
                    Location = new Point(15, 110),
                    Size = new Size(100, 20)
                };
                // A drop-down list, so only a bound zone can be picked. Its change handler
                // recomputes the start date and time from the current UTC clock and the zone's
                // offset, replacing whatever start had been picked.
                cmbTimezone = new ComboBox { Location = new Point(120, 110), Size = new Size(365, 30), DropDownStyle = ComboBoxStyle.DropDownList };
                cmbTimezone.SelectedIndexChanged += CmbTimezone_SelectedIndexChanged;


                lblStart = new Label
                {
                    Text = LResources.Label.Start,
                    Location = new Point(15, 150),
                    Size = new Size(100, 20)
                };
                dtpStartDate = new DateTimePicker
                {
                    Location = new Point(120, 150),
                    Size = new Size(120, 30),
                    Format = DateTimePickerFormat.Short
                };

                // Hooked up before the hour and minute lists are filled; the handler reads
                // SelectedItem with a "00" fallback, so an event with nothing selected counts as
                // midnight.
                dtpStartDate.ValueChanged += DtpStartDate_ValueChanged;
                cmbStartHour = new ComboBox { Location = new Point(250, 150), Size = new Size(77, 30), DropDownStyle = ComboBoxStyle.DropDownList };
                cmbStartHour.SelectedIndexChanged += StartTime_Changed;
                cmbStartMinute = new ComboBox { Location = new Point(340, 150), Size = new Size(77, 30), DropDownStyle = ComboBoxStyle.DropDownList };
                cmbStartMinute.SelectedIndexChanged += StartTime_Changed;

                lblDuration = new Label
                {
                    Text = LResources.Label.Duration,
                    Location = new Point(15, 190),
                    Size = new Size(100, 20)
                };
                cmbDurationHour = new ComboBox { Location = new Point(120, 190), Size = new Size(140, 30), DropDownStyle = ComboBoxStyle.DropDownList };
                cmbDurationMinute = new ComboBox { Location = new Point(270, 190), Size = new Size(140, 30), DropDownStyle = ComboBoxStyle.DropDownList };

                lblRecurringMeeting = new Label
                {
                    Text = LResources.Label.RecurringMeeting,
                    Location = new Point(15, 230),
                    Size = new Size(150, 20),
                    TextAlign = ContentAlignment.MiddleLeft
                };

                // The only recurrence control visible at start; every other recurrence row begins
                // hidden and is revealed by ChkRecurringMeeting_CheckedChanged and
                // UpdateRecurrenceControls.
                chkRecurringMeeting = new CheckBox { Location = new Point(350, 230), Size = new Size(20, 20), Visible = true };
                chkRecurringMeeting.CheckedChanged += ChkRecurringMeeting_CheckedChanged;

                lblRecurrence = new Label
                {
                    Text = LResources.Label.Recurrence,
                    Location = new Point(15, 260),
                    Size = new Size(100, 20),
                    TextAlign = ContentAlignment.MiddleLeft,
                    Visible = false
                };
                cmbRecurrence = new ComboBox { Location = new Point(120, 260), Size = new Size(150, 30), DropDownStyle = ComboBoxStyle.DropDownList, Visible = false };
                cmbRecurrence.SelectedIndexChanged += CmbRecurrence_SelectionChanged;

                lblRepeatEvery = new Label
                {
                    Text = LResources.Label.RepeatEvery,
                    Location = new Point(15, 290),
                    Size = new Size(100, 20),
                    TextAlign = ContentAlignment.MiddleLeft,
                    Visible = false
                };
                // UpdateRecurrenceControls rebuilds this list for each recurrence type: 1 to 99
                // days, 1 to 12 weeks or 1 to 3 months. Each item's text is the interval itself,
                // which is why BtnSave_Click can send SelectedIndex + 1.
                cmbRepeatEvery = new ComboBox { Location = new Point(120, 290), Size = new Size(100, 30), DropDownStyle = ComboBoxStyle.DropDownList, Visible = false };
                cmbRepeatEvery.SelectedIndexChanged += CmbRepeatEvery_SelectedIndexChanged;
                // The day, week and month unit labels share one spot beside the interval list;
                // UpdateRecurrenceControls shows at most one of them, the one that matches the
                // recurrence type.
                lblDays = new Label
                {
                    Text = LResources.Label.Days,
                    Location = new Point(230, 290),
                    Size = new Size(60, 20),
                    TextAlign = ContentAlignment.MiddleLeft,
                    Visible = false
                };
                lblWeeks = new Label
                {
                    Text = LResources.Label.Weeks,
                    Location = new Point(230, 290),
                    Size = new Size(70, 20),
                    TextAlign = ContentAlignment.MiddleLeft,
                    Visible = false
                };
                lblMonths = new Label
                {
                    Text = LResources.Label.Months,
                    Location = new Point(230, 290),
                    Size = new Size(80, 20),
                    TextAlign = ContentAlignment.MiddleLeft,
                    Visible = false
                };
                lblOccursOn = new Label
                {
                    Text = LResources.Label.Occurson,
                    Location = new Point(15, 320),
                    Size = new Size(100, 20),
                    TextAlign = ContentAlignment.MiddleLeft,
                    Visible = false
                };
                // The weekday boxes share the row at y 320 with the monthly day radio and list;
                // which set is visible depends on the recurrence type.
                chkSun = new CheckBox { Text = LResources.CheckBox.Sun, Location = new Point(120, 320), Size = new Size(50, 20), Visible = false };
                chkMon = new CheckBox { Text = LResources.CheckBox.Mon, Location = new Point(170, 320), Size = new Size(50, 20), Visible = false };
                chkTue = new CheckBox { Text = LResources.CheckBox.Tue, Location = new Point(220, 320), Size = new Size(50, 20), Visible = false };
                chkWed = new CheckBox { Text = LResources.CheckBox.Wed, Location = new Point(270, 320), Size = new Size(50, 20), Visible = false };
                chkThu = new CheckBox { Text = LResources.CheckBox.Thu, Location = new Point(320, 320), Size = new Size(50, 20), Visible = false };
                chkFri = new CheckBox { Text = LResources.CheckBox.Fri, Location = new Point(370, 320), Size = new Size(50, 20), Visible = false };
                chkSat = new CheckBox { Text = LResources.CheckBox.Sat, Location = new Point(420, 320), Size = new Size(50, 20), Visible = false };

                lblEndDate = new Label
                {
                    Text = LResources.Label.EndDate,
                    Location = new Point(15, 350),
                    Size = new Size(150, 25),
                    TextAlign = ContentAlignment.MiddleLeft,
                    Visible = false,
                    AutoSize = true,
                    MaximumSize = new Size(300, 0)
                };
                // Starts hidden. Its ValueChanged handler raises any value that is earlier than
                // one repeat interval after the start.
                dtpEndDate = new DateTimePicker { Location = new Point(150, 350), Size = new Size(120, 30), Format = DateTimePickerFormat.Short, Visible = false };
                dtpEndDate.ValueChanged += DtpEndDate_ValueChanged;
               
                // Checked at start, so monthly recurrence defaults to a day number. Both radios
                // sit in contentPanel, so checking one unchecks the other and raises both
                // CheckedChanged handlers.
                rbMonthDay = new RadioButton { Text = LResources.Label.Day, Location = new Point(120, 320), Size = new Size(70, 20), Visible = false, Checked = true };
                rbMonthDay.CheckedChanged += RbMonthDay_CheckedChanged;
                cmbMonthDay = new ComboBox { Location = new Point(200, 320), Size = new Size(100, 30), DropDownStyle = ComboBoxStyle.DropDownList, Visible = false };
                lblOfTheMonth = new Label
                {
                    Text = LResources.Label.OftheMonth,
                    Location = new Point(310, 320),
                    Size = new Size(100, 20),
                    TextAlign = ContentAlignment.MiddleLeft,
                    Visible = false
                };
                rbMonthWeek = new RadioButton { Text = LResources.Label.Week, Location = new Point(120, 350), Size = new Size(70, 20), Visible = false };
                rbMonthWeek.CheckedChanged += RbMonthWeek_CheckedChanged;
                cmbMonthWeek = new ComboBox { Location = new Point(200, 350), Size = new Size(100, 30), DropDownStyle = ComboBoxStyle.DropDownList, Visible = false };
                cmbMonthWeekDay = new ComboBox { Location = new Point(310, 350), Size = new Size(100, 30), DropDownStyle = ComboBoxStyle.DropDownList, Visible = false };
                lblOfTheMonthWeek = new Label
                {
                    Text = LResources.Label.OftheMonth,
                    Location = new Point(420, 350),
                    Size = new Size(100, 20),
                    TextAlign = ContentAlignment.MiddleLeft,
                    Visible = false
                };

                // Placed at y 260, the row of the hidden recurrence list; AdjustControlPositions
                // moves this whole block down by the recurrence offset.
                lblSecurity = new Label
                {
                    Text = LResources.Title.Security,
                    Font = new Font("MTN Brighter Sans", 10, FontStyle.Bold),
                    BackColor = Color.FromArgb(229, 229, 229),
                    Size = new Size(500, 25),
                    Location = new Point(0, 260),
                    TextAlign = ContentAlignment.MiddleLeft,
                    Padding = new Padding(15, 0, 0, 0),
                    Visible = true
                };

                lblPasscode = new Label
                {
                    Text = LResources.Label.Passcode,
                    Location = new Point(15, 290),
                    Size = new Size(100, 20)
                };
                txtPassword = new TextBox { Location = new Point(320, 290), Size = new Size(100, 30), BorderStyle = BorderStyle.FixedSingle };
                // Prefilled with a new five-character passcode each time the form is built; the
                // box's text, whether kept or edited, is what gets sent.
                txtPassword.Text = generatePassword();

                lblPasscodeInfo = new Label
                {
                    Text = LResources.Messages.PasswordMessage,
                    Font = new Font("MTN Brighter Sans", 7),
                    Location = new Point(15, 310),
                    Size = new Size(300, 20),
                    TextAlign = ContentAlignment.MiddleLeft,
                    Padding = new Padding(15, 0, 0, 0)
                };
                // Shown only when the tInternalPlan setting is true, as are the PMI box and the
                // join-before-host row; the label adds the tPMI setting in parentheses.
                lblUsePMI = new Label
                {
                    Text = LResources.Label.UsePMI + " (" + alvonia.Properties.Settings.Default.tPMI + ")",
                    Location = new Point(15, 330),
                    Size = new Size(150, 20),
                    TextAlign = ContentAlignment.MiddleLeft,
                    Visible = alvonia.Properties.Settings.Default.tInternalPlan
                };
                chkUsePMI = new CheckBox { Location = new Point(350, 330), Size = new Size(20, 20), Visible = alvonia.Properties.Settings.Default.tInternalPlan };

                lblMeetingOptions = new Label
                {
                    Text = LResources.Title.MeetingOptions,
                    Font = new Font("MTN Brighter Sans", 10, FontStyle.Bold),
                    BackColor = Color.FromArgb(229, 229, 229),
                    Size = new Size(500, 25),
                    Location = new Point(0, 400),
                    TextAlign = ContentAlignment.MiddleLeft,
                    Padding = new Padding(15, 0, 0, 0)
                };

                lblHostVideo = new Label
                {
                    Text = LResources.Label.HostVideo,
                    Location = new Point(15, 430),
                    Size = new Size(150, 20),
                    TextAlign = ContentAlignment.MiddleLeft,
                    AutoSize = true,
                    MaximumSize = new Size(300, 0)
                };
                chkHostVideo = new CheckBox { Location = new Point(350, 430), Size = new Size(20, 20), Visible = true };

                lblParticipantVideo = new Label
                {
                    Text = LResources.Label.ParticipantVideo,
                    Location = new Point(15, 460),
                    Size = new Size(150, 20),
                    TextAlign = ContentAlignment.MiddleLeft,
                    AutoSize = true,
                    MaximumSize = new Size(300, 0)
                };
                chkParticipantVideo = new CheckBox { Location = new Point(350, 460), Size = new Size(20, 20), Visible = true };

                lblJoinBeforeHost = new Label
                {
                    Text = LResources.Label.JoinBeforeHost,
                    Location = new Point(15, 490),
                    Size = new Size(300, 20),
                    TextAlign = ContentAlignment.MiddleLeft,
                    AutoSize = true,
                    MaximumSize = new Size(300, 0),
                    Visible = alvonia.Properties.Settings.Default.tInternalPlan
                };
                // Checked by default; on an internal plan BtnSave_Click turns the waiting room off
                // whenever this box is left checked.
                chkJoinBeforeHost = new CheckBox { Location = new Point(350, 490), Size = new Size(20, 20), Visible = alvonia.Properties.Settings.Default.tInternalPlan, Checked = true };

                // Every control goes into contentPanel, so each location is relative to the panel,
                // whose top edge is 50 pixels below the form's.
                contentPanel.Controls.AddRange(new Control[] {
                    lblTitle, txtMeetingTitle, lblDateTime, lblTimezone, cmbTimezone, lblStart, dtpStartDate,
                    cmbStartHour, cmbStartMinute, lblDuration, cmbDurationHour, cmbDurationMinute,
                    lblRecurringMeeting, chkRecurringMeeting, lblRecurrence, cmbRecurrence, lblRepeatEvery, cmbRepeatEvery,
                    lblDays, lblWeeks, lblMonths, lblEndDate, dtpEndDate, lblOccursOn,
                    chkSun, chkMon, chkTue, chkWed, chkThu, chkFri, chkSat, rbMonthDay, cmbMonthDay, lblOfTheMonth,
                    rbMonthWeek, cmbMonthWeek, cmbMonthWeekDay, lblOfTheMonthWeek,
                    lblSecurity, lblPasscode, txtPassword, lblPasscodeInfo, lblUsePMI, chkUsePMI, lblMeetingOptions,
                    lblHostVideo, chkHostVideo, lblParticipantVideo, chkParticipantVideo,
                    lblJoinBeforeHost, chkJoinBeforeHost
                });

                Controls.Add(headerPanel);
                Controls.Add(contentPanel);

                // The hour and minute items must exist before the timezone list is bound below.
                // Selecting a zone runs CmbTimezone_SelectedIndexChanged, which selects hour and
                // minute strings in these lists. Those strings are built with "D2", the same
                // format used here, so "07" matches "07".
                cmbStartHour.Items.AddRange(Enumerable.Range(0, 24).Select(h => h.ToString("D2")).ToArray());
                cmbStartMinute.Items.AddRange(Enumerable.Range(0, 60).Select(m => m.ToString("D2")).ToArray());

                // DisplayMember and ValueMember are set before DataSource, so SelectedValue is
                // already the numeric offset when the first selection event fires;
                // CmbTimezone_SelectedIndexChanged converts that value to minutes.
                cmbTimezone.DisplayMember = "Text";
                cmbTimezone.ValueMember = "Value";
                cmbTimezone.DataSource = timeZones.Select(tz => new { Text = tz.timezoneName, Value = tz.userTimeZoneOffset }).ToList();

                // Selects the zone whose name equals the saved tTimeZone setting; when no name
                // matches, the first entry is used.
                int savedIndex = timeZones.FindIndex(tz => tz.timezoneName == alvonia.Properties.Settings.Default.tTimeZone);
                cmbTimezone.SelectedIndex = savedIndex >= 0 ? savedIndex : 0;

                string hourSingular = LResources.Dropdownlist.Hour;
                string hourPlural = LResources.Dropdownlist.Hours;
                string minuteSingular = LResources.Dropdownlist.Minute;
                string minutePlural = LResources.Dropdownlist.Minutes;

                // Offers 0 to 10 hours. Only the value 1 takes the singular resource string; every
                // other count uses the plural one.
                cmbDurationHour.DataSource = Enumerable.Range(0, 11)
                    .Select(h => new { Text = $"{h} {(h == 1 && h != 11 ? hourSingular : hourPlural)}", Value = h })
                    .ToList();
                cmbDurationHour.DisplayMember = "Text";
                cmbDurationHour.ValueMember = "Value";

                // Minutes come in quarter-hour steps only: 0, 15, 30 and 45. None of them is 1, so
                // all use the plural string. The Value field is read back through dynamic in
                // BtnSave_Click and CreateOutlookAppointment.
                cmbDurationMinute.DataSource = new[] { 0, 15, 30, 45 }
                    .Select(m => new { Text = $"{m} {(m == 1 && m != 11 ? minuteSingular : minutePlural)}", Value = m })
                    .ToList();
                cmbDurationMinute.DisplayMember = "Text";
                cmbDurationMinute.ValueMember = "Value";

                cmbRecurrence.DisplayMember = "Text";
                cmbRecurrence.ValueMember = "Value";
                // Codes 0 to 3 are the values that CalculateOffset, UpdateRecurrenceControls, the
                // end-date handlers and the request switch on: 0 none, 1 daily, 2 weekly, 3
                // monthly. ValueMember is set first, so every handler can cast SelectedValue to
                // int.
                cmbRecurrence.DataSource = new[] {
                    new { Text = LResources.Dropdownlist.None, Value = 0 },
                    new { Text = LResources.Dropdownlist.Daily, Value = 1 },
                    new { Text = LResources.Dropdownlist.Weekly, Value = 2 },
                    new { Text = LResources.Dropdownlist.Monthly, Value = 3 }
                }.ToList();
                cmbRecurrence.SelectedIndex = 0;
                // UpdateRecurrenceControls replaces this 1 to 99 list whenever a recurrence type
                // is shown.
                cmbRepeatEvery.Items.AddRange(Enumerable.Range(1, 99).Select(n => n.ToString()).ToArray());
                cmbRepeatEvery.SelectedIndex = 0;
                cmbMonthDay.Items.AddRange(Enumerable.Range(1, 31).Select(n => n.ToString()).ToArray());
                cmbMonthDay.SelectedIndex = 0;
                
                cmbMonthWeek.DisplayMember = "Text";
                cmbMonthWeek.ValueMember = "Value";
                // Week ordinal codes 1 to 4, with -1 for the last week; the chosen code goes to
                // the request as monthly_week and to Outlook as the pattern's Instance.
                cmbMonthWeek.DataSource = new[] {
                    new { Text = LResources.Dropdownlist.First, Value = 1 },
                    new { Text = LResources.Dropdownlist.Second, Value = 2 },
                    new { Text = LResources.Dropdownlist.Third, Value = 3 },
                    new { Text = LResources.Dropdownlist.Fourth, Value = 4 },
                    new { Text = LResources.Dropdownlist.Last, Value = -1 }
                }.ToList();
                cmbMonthWeek.SelectedIndex = 0;
                cmbMonthWeekDay.DisplayMember = "Text";
                cmbMonthWeekDay.ValueMember = "Value";
                // Weekday codes run from 1 for Sunday to 7 for Saturday, the same numbering that
                // weekly_days uses. GetDayOfWeekMaskMonthly turns code n into the Outlook flag 1
                // << (n - 1).
                cmbMonthWeekDay.DataSource = new[] {
                    new { Text = LResources.Dropdownlist.Sunday, Value = 1 },
                    new { Text = LResources.Dropdownlist.Monday, Value = 2 },
                    new { Text = LResources.Dropdownlist.Tuesday, Value = 3 },
                    new { Text = LResources.Dropdownlist.Wednesday, Value = 4 },
                    new { Text = LResources.Dropdownlist.Thursday, Value = 5 },
                    new { Text = LResources.Dropdownlist.Friday, Value = 6 },
                    new { Text = LResources.Dropdownlist.Saturday, Value = 7 }
                }.ToList();
                cmbMonthWeekDay.SelectedIndex = 0;
                cmbDurationHour.SelectedIndex = 0;
                // Index 2 of the quarter-hour list, so a new meeting defaults to 0 hours and 30
                // minutes.
                cmbDurationMinute.SelectedIndex = 2;

                // The week-of-month controls start disabled to match rbMonthDay being checked; the
                // radio handlers swap the enabled states later.
                cmbMonthWeek.Enabled = false;
                cmbMonthWeekDay.Enabled = false;
                lblOfTheMonthWeek.Enabled = false;
            }
            catch(Exception ex)
            {
                LogHelper.WriteLog($"SetupForm Exception: {ex}");
            }
        }

        /// <summary>
        /// Unchecking hides every recurrence row and shrinks the form to its base size, 590 high
        /// with a 540-high panel. Checking shows only the recurrence list; UpdateRecurrenceControls
        /// then reveals the rows for the type already selected there.
        /// </summary>
        private void ChkRecurringMeeting_CheckedChanged(object sender, EventArgs e)
        {
            bool isVisible = chkRecurringMeeting.Checked;
            lblRecurrence.Visible = isVisible;
            cmbRecurrence.Visible = isVisible;

            if (!isVisible)
            {
                lblRepeatEvery.Visible = false;
                cmbRepeatEvery.Visible = false;
                lblDays.Visible = false;
                lblWeeks.Visible = false;
                lblMonths.Visible = false;
                lblEndDate.Visible = false;
                dtpEndDate.Visible = false;
                lblOccursOn.Visible = false;
                chkSun.Visible = false;
                chkMon.Visible = false;
                chkTue.Visible = false;
                chkWed.Visible = false;
                chkThu.Visible = false;
                chkFri.Visible = false;
                chkSat.Visible = false;
                rbMonthDay.Visible = false;
                cmbMonthDay.Visible = false;
                lblOfTheMonth.Visible = false;
                rbMonthWeek.Visible = false;
                cmbMonthWeek.Visible = false;
                cmbMonthWeekDay.Visible = false;
                lblOfTheMonthWeek.Visible = false;

                Height = 590; 
                contentPanel.Height = 540; 
            }

            // Runs in both states. When the box is unchecked, UpdateRecurrenceControls returns at
            // once and the offset is 0, so the security and options blocks slide back to their
            // base rows.
            UpdateRecurrenceControls();
            int offset = CalculateOffset();
            AdjustControlPositions(offset);

            // Example: checking the box while Weekly is already selected gives offset 110, so the
            // form becomes 700 high and the panel 650.
            if (isVisible)
            {
                Height = 590 + offset;
                contentPanel.Height = 540 + offset;
            }
        }

        /// <summary>
        /// Ignores events that fire with no selected value. Unlike the check-box handler, it
        /// resizes even when the box is unchecked; the offset is then 0, which gives the base size.
        /// </summary>
        private void CmbRecurrence_SelectionChanged(object sender, EventArgs e)
        {
            if (cmbRecurrence.SelectedValue != null)
            {
                UpdateRecurrenceControls();
                int offset = CalculateOffset();
                AdjustControlPositions(offset);

                Height = 590 + offset;
                contentPanel.Height = 540 + offset;
            }


        }

        /// <summary>
        /// Hides every recurrence row first, so switching type never leaves the previous type's
        /// rows showing, then reveals the rows for the chosen type. Hiding the end picker first
        /// also matters: clearing and refilling the interval list raises its change handler, which
        /// does nothing while that picker is hidden.
        /// </summary>
        private void UpdateRecurrenceControls()
        {
            if (cmbRecurrence.SelectedValue == null || !chkRecurringMeeting.Checked)
                return;

            int recurrenceType = (int)cmbRecurrence.SelectedValue;

            lblRepeatEvery.Visible = false;
            cmbRepeatEvery.Visible = false;
            lblDays.Visible = false;
            lblWeeks.Visible = false;
            lblMonths.Visible = false;
            lblEndDate.Visible = false;
            dtpEndDate.Visible = false;
            lblOccursOn.Visible = false;
            chkSun.Visible = false;
            chkMon.Visible = false;
            chkTue.Visible = false;
            chkWed.Visible = false;
            chkThu.Visible = false;
            chkFri.Visible = false;
            chkSat.Visible = false;
            rbMonthDay.Visible = false;
            cmbMonthDay.Visible = false;
            lblOfTheMonth.Visible = false;
            lblOfTheMonthWeek.Visible = false;
            rbMonthWeek.Visible = false;
            cmbMonthWeek.Visible = false;
            cmbMonthWeekDay.Visible = false;

            // Type 0 matches no case, so only the recurrence list stays visible; CalculateOffset
            // still reserves 40 pixels for that row.
            switch (recurrenceType)
            {
                case 1: // Daily
                    lblRepeatEvery.Visible = true;
                    cmbRepeatEvery.Visible = true;
                    lblDays.Visible = true;
                    cmbRepeatEvery.Items.Clear();
                    cmbRepeatEvery.Items.AddRange(Enumerable.Range(1, 99).Select(n => n.ToString()).ToArray());
                    cmbRepeatEvery.SelectedIndex = 0;

                    lblEndDate.Visible = true;
                    dtpEndDate.Visible = true;
                    // Setting the end date raises DtpEndDate_ValueChanged. With interval 1 the
                    // minimum is the start plus one day, which equals this value, so nothing is
                    // changed.
                    dtpEndDate.Value = dtpStartDate.Value.AddDays(1);

                    // The daily end date moves up to y 320 because no weekday row is shown for
                    // daily meetings.
                    lblEndDate.Location = new Point(15, 320);
                    dtpEndDate.Location = new Point(150, 320);
                    break;

                case 2: // Weekly
                    lblRepeatEvery.Visible = true;
                    cmbRepeatEvery.Visible = true;
                    lblWeeks.Visible = true;
                    cmbRepeatEvery.Items.Clear();
                    cmbRepeatEvery.Items.AddRange(Enumerable.Range(1, 12).Select(n => n.ToString()).ToArray());
                    cmbRepeatEvery.SelectedIndex = 0;

                    lblOccursOn.Visible = true;
                    chkSun.Visible = true;
                    chkMon.Visible = true;
                    chkTue.Visible = true;
                    chkWed.Visible = true;
                    chkThu.Visible = true;
                    chkFri.Visible = true;
                    chkSat.Visible = true;
                    // Preselects the weekday of the local clock's current date, not of the chosen
                    // start date.
                    DayOfWeek currentDay = DateTime.Now.DayOfWeek;
                    chkSun.Checked = currentDay == DayOfWeek.Sunday;
                    chkMon.Checked = currentDay == DayOfWeek.Monday;
                    chkTue.Checked = currentDay == DayOfWeek.Tuesday;
                    chkWed.Checked = currentDay == DayOfWeek.Wednesday;
                    chkThu.Checked = currentDay == DayOfWeek.Thursday;
                    chkFri.Checked = currentDay == DayOfWeek.Friday;
                    chkSat.Checked = currentDay == DayOfWeek.Saturday;

                    lblEndDate.Visible = true;
                    dtpEndDate.Visible = true;
                    dtpEndDate.Value = dtpStartDate.Value.AddDays(7);

                    lblEndDate.Location = new Point(15, 350);
                    dtpEndDate.Location = new Point(150, 350);
                    break;

                case 3: // Monthly
                    lblRepeatEvery.Visible = true;
                    cmbRepeatEvery.Visible = true;
                    lblMonths.Visible = true;
                    cmbRepeatEvery.Items.Clear();
                    cmbRepeatEvery.Items.AddRange(Enumerable.Range(1, 3).Select(n => n.ToString()).ToArray());
                    cmbRepeatEvery.SelectedIndex = 0;

                    lblOccursOn.Visible = true;
                    rbMonthDay.Visible = true;
                    cmbMonthDay.Visible = true;
                    lblOfTheMonth.Visible = true;
                    rbMonthWeek.Visible = true;
                    cmbMonthWeek.Visible = true;
                    cmbMonthWeekDay.Visible = true;
                    lblOfTheMonthWeek.Visible = true;
                    // Puts the week-of-month label back at its SetupForm spot, at the end of the
                    // second monthly row after the weekday list.
                    lblOfTheMonthWeek.Location = new Point(420, 350);

                    lblEndDate.Visible = true;
                    dtpEndDate.Visible = true;
                    dtpEndDate.Value = dtpStartDate.Value.AddMonths(1);

                    // With monthly rows at 320 and 350, the end date drops to 380, and the 140
                    // offset moves the security header to 400.
                    lblEndDate.Location = new Point(15, 380);
                    dtpEndDate.Location = new Point(150, 380);
                    break;
            }
        }

        /// <summary>
        /// Returns the extra height taken by the visible recurrence rows, measured from y 260.
        /// Daily ends with the end date at 320 and gets 80, so the security header lands at 340.
        /// Weekly ends at 350 and gets 110, putting it at 370. Monthly ends at 380 and gets 140,
        /// putting it at 400. Type 0 shows only the list at 260 and gets 40, putting it at 300.
        /// </summary>
        private int CalculateOffset()
        {
            if (!chkRecurringMeeting.Checked)
                return 0;

            switch ((int)cmbRecurrence.SelectedValue)
            {
                case 1: return 80;
                case 2: return 110;
                case 3: return 140;
                default: return 40;
            }
        }

        /// <summary>
        /// Lays out the security and option blocks from yPos = 260 + offset, skipping any control
        /// SetupForm did not create. Example with offset 80 on an internal plan: security at 340,
        /// passcode 370, PMI 410, options 440, host video 470, participant video 500, join before
        /// host 530.
        /// </summary>
        private void AdjustControlPositions(int offset)
        {
            int yPos = 260 + offset;
            if (lblSecurity != null) lblSecurity.Location = new Point(0, yPos);
            if (lblPasscode != null) lblPasscode.Location = new Point(15, yPos + 30);
            if (txtPassword != null) txtPassword.Location = new Point(320, yPos + 30);
            if (lblPasscodeInfo != null) lblPasscodeInfo.Location = new Point(15, yPos + 50);
            if (lblUsePMI != null) lblUsePMI.Location = new Point(15, yPos + 70);
            if (chkUsePMI != null) chkUsePMI.Location = new Point(350, yPos + 70);

            // On internal plans the options header sits 100 below yPos, leaving room for the PMI
            // row at yPos + 70; otherwise it sits 70 below and takes the hidden PMI row's place.
            int optionsYPos = yPos + (alvonia.Properties.Settings.Default.tInternalPlan ? 100 : 70);
            if (lblMeetingOptions != null) lblMeetingOptions.Location = new Point(0, optionsYPos);
            if (lblHostVideo != null) lblHostVideo.Location = new Point(15, optionsYPos + 30);
            if (chkHostVideo != null) chkHostVideo.Location = new Point(350, optionsYPos + 30);
            if (lblParticipantVideo != null) lblParticipantVideo.Location = new Point(15, optionsYPos + 60);
            if (chkParticipantVideo != null) chkParticipantVideo.Location = new Point(350, optionsYPos + 60);

            // The join-before-host row is moved only on internal plans; otherwise it stays hidden
            // where it was.
            if (alvonia.Properties.Settings.Default.tInternalPlan)
            {
                if (lblJoinBeforeHost != null) lblJoinBeforeHost.Location = new Point(15, optionsYPos + 90);
                if (chkJoinBeforeHost != null) chkJoinBeforeHost.Location = new Point(350, optionsYPos + 90);
            }
        }

        /// <summary>
        /// A new start date first resets a visible end date to one base unit after the start;
        /// DtpEndDate_ValueChanged then raises it to a full interval. Example: weekly every 3
        /// weeks, UpdateEndDate sets start + 7 days, then the check sees that is before start + 21
        /// days and moves the end there.
        /// </summary>
        private void DtpStartDate_ValueChanged(object sender, EventArgs e)
        {
            UpdateUtcStartTime();
            UpdateEndDate();
        }

        /// <summary>
        /// Any interval pick resets the end date to exactly one interval after the start, replacing
        /// any later end date that had been chosen.
        /// </summary>
        private void CmbRepeatEvery_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateEndDateOnRepeatIntervalChange();
        }

        /// <summary>
        /// Acts only for the radio that became checked, since being unchecked also raises this
        /// event. It enables the day-of-month list and disables the week ordinal and weekday lists.
        /// </summary>
        private void RbMonthDay_CheckedChanged(object sender, EventArgs e)
        {
            if (rbMonthDay.Checked)
            {
                rbMonthWeek.Enabled = true;
                cmbMonthWeek.Enabled = false;
                cmbMonthWeekDay.Enabled = false;
                lblOfTheMonthWeek.Enabled = false;
                rbMonthDay.Enabled = true;
                cmbMonthDay.Enabled = true;
                lblOfTheMonth.Enabled = true;
            }
        }

        /// <summary>
        /// Mirror of RbMonthDay_CheckedChanged: it enables the week ordinal and weekday lists and
        /// disables the day-of-month list.
        /// </summary>
        private void RbMonthWeek_CheckedChanged(object sender, EventArgs e)
        {
            if (rbMonthWeek.Checked)
            {
                rbMonthDay.Enabled = true;
                cmbMonthDay.Enabled = false;
                lblOfTheMonth.Enabled = false;
                rbMonthWeek.Enabled = true;
                cmbMonthWeek.Enabled = true;
                cmbMonthWeekDay.Enabled = true;
                lblOfTheMonthWeek.Enabled = true;
            }
        }

        /// <summary>
        /// Keeps the end date at or after the start plus one repeat interval. Example: monthly
        /// every 2 months, an end date one month after the start is raised to start + 2 months.
        /// Setting Value inside this handler raises the event once more; that pass finds the value
        /// equal to the minimum and stops. A missing interval item counts as 1.
        /// </summary>
        private void DtpEndDate_ValueChanged(object sender, EventArgs e)
        {
            if (dtpEndDate.Visible && cmbRecurrence.SelectedValue != null)
            {
                int recurrenceType = (int)cmbRecurrence.SelectedValue;
                int repeatInterval = int.Parse(cmbRepeatEvery.SelectedItem?.ToString() ?? "1");
                // Type 0 matches no case in the switch, leaving the minimum at the start date
                // itself.
                DateTime minEndDate = dtpStartDate.Value;

                switch (recurrenceType)
                {
                    case 1: //Daily
                        minEndDate = dtpStartDate.Value.AddDays(repeatInterval);
                        break;
                    case 2: // Weekly
                        minEndDate = dtpStartDate.Value.AddDays(repeatInterval * 7);
                        break;
                    case 3: //Monthly
                        minEndDate = dtpStartDate.Value.AddMonths(repeatInterval);
                        break;
                }

                if (dtpEndDate.Value < minEndDate)
                {
                    dtpEndDate.Value = minEndDate;
                }
            }
        }

        /// <summary>
        /// Acts only while the end picker is visible, which happens only for types 1 to 3, so the
        /// recurrence cast has a value. AddMonths keeps the end inside a shorter month: a start on
        /// the 31st plus one month lands on that month's last day.
        /// </summary>
        private void UpdateEndDateOnRepeatIntervalChange()
        {
            if (dtpEndDate.Visible)
            {
                int recurrenceType = (int)cmbRecurrence.SelectedValue;

                switch (recurrenceType)
                {
                    case 1: // Daily
                        int days = int.Parse(cmbRepeatEvery.SelectedItem.ToString());
                        dtpEndDate.Value = dtpStartDate.Value.AddDays(days);
                        break;
                    case 2: // Weekly
                        int weeks = int.Parse(cmbRepeatEvery.SelectedItem.ToString());
                        dtpEndDate.Value = dtpStartDate.Value.AddDays(weeks * 7);
                        break;
                    case 3: // Monthly
                        int months = int.Parse(cmbRepeatEvery.SelectedItem.ToString());
                        dtpEndDate.Value = dtpStartDate.Value.AddMonths(months);
                        break;
                }
            }
        }

        /// <summary>
        /// Uses one fixed unit (1 day, 7 days or 1 month) rather than the chosen interval; the
        /// ValueChanged handler on the end picker then raises the date for larger intervals.
        /// </summary>
        private void UpdateEndDate()
        {
            if (dtpEndDate.Visible)
            {
                switch ((int)cmbRecurrence.SelectedValue)
                {
                    case 1:
                        dtpEndDate.Value = dtpStartDate.Value.AddDays(1);
                        break;
                    case 2:
                        dtpEndDate.Value = dtpStartDate.Value.AddDays(7);
                        break;
                    case 3:
                        dtpEndDate.Value = dtpStartDate.Value.AddMonths(1);
                        break;
                }
            }
        }

        private void StartTime_Changed(object sender, EventArgs e)
        {
            UpdateUtcStartTime();
        }

        /// <summary>
        /// Sorts a minute value into a quarter: 0 to 14 gives 1, 15 to 29 gives 2, 30 to 44 gives
        /// 3, and 45 and above give 0. Example: 37 falls in 30 to 44, so it returns 3.
        /// </summary>
        private int RoundMinutesToInterval(int minutes)
        {
            if (minutes >= 0 && minutes <= 14) return 1;
            else if (minutes <= 29) return 2;
            else if (minutes <= 44) return 3;
            else return 0; 
        }

        /// <summary>
        /// Joins the picker's date with the selected hour and minute; with nothing selected, either
        /// part counts as 00.
        /// </summary>
        private void UpdateUtcStartTime()
        {
            int hour = int.Parse(cmbStartHour.SelectedItem?.ToString() ?? "00");
            int minute = int.Parse(cmbStartMinute.SelectedItem?.ToString() ?? "00");
            DateTime localTime = dtpStartDate.Value.Date + new TimeSpan(hour, minute, 0);
        }

        private void UpdateDisplayedTime()
        {
            int selectedIndex = cmbTimezone.SelectedIndex;
        }

        /// <summary>
        /// Builds a five-character passcode from 62 letters and digits using the cryptographic
        /// random generator. A byte at or above limit is drawn again, so every character is equally
        /// likely: 256 % 62 is 8, so limit is 248, and the 248 kept byte values map four times onto
        /// each of the 62 indexes.
        /// </summary>
        private string generatePassword()
        {
            string passwordText = string.Empty;
            string characters = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            int limit = 256 - (256 % characters.Length);

            using (var random = System.Security.Cryptography.RandomNumberGenerator.Create())
            {
                byte[] buffer = new byte[1];
                for (int i = 0; i < 5; i++)
                {
                    do
                    {
                        random.GetBytes(buffer);
                    } while (buffer[0] >= limit);
                    // Example: byte 75 gives 75 % 62 = 13, the letter n.
                    int charIndex = buffer[0] % characters.Length;
                    passwordText += characters[charIndex].ToString();
                }
            }

            return passwordText;
        }

        private void BtnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Checks connectivity and a non-blank title, gathers every field into the argument list
        /// for scheduleMeeting and awaits the request. Errors inside scheduleMeeting are shown
        /// there, so this handler only acts when the returned status is true.
        /// </summary>
        private async void BtnSave_Click(object sender, EventArgs e)
        {
            internetResponse internetStatus = IsInternetConnected();
            if (!internetStatus.status)
            {
                ShowToasterMessage(internetStatus.message, Color.Red);
                return;
            }
            if (string.IsNullOrWhiteSpace(txtMeetingTitle.Text))
            {
                ShowToasterMessage("Please enter a meeting title.", Color.Red);
                return;
            }


            // Default values
            bool waitingRoom = true;
            // Values sent for meetings that are not recurring or not on an internal plan: waiting
            // room on, join before host and PMI off, recurrence fields empty or zero.
            bool joinbeforehost = false;
            bool usePmi = false;
            string recurrenceEndDate = string.Empty;
            string weeklyDays = string.Empty;
            int repeatInterval = 0;
            int recurrenceType = 0;
            int monthlyWeek = 0;
            int monthlyWeekDay = 0;
            int monthlyDay = 0;
            // Start Time
            int year = dtpStartDate.Value.Year;
            int month = dtpStartDate.Value.Month;
            int day = dtpStartDate.Value.Day;
            // With nothing selected, the hour or minute counts as 00. The date, hour and minute
            // form a wall-clock time sent without an offset; the zone name from the combo goes in
            // its own argument.
            int selectedHour = int.Parse(cmbStartHour.SelectedItem?.ToString() ?? "00");
            int selectedMinute = int.Parse(cmbStartMinute.SelectedItem?.ToString() ?? "00");

            // Create DateTime object
            DateTime dateTime = new DateTime(year, month, day, selectedHour, selectedMinute, 0);

            // Format to string (ISO 8601)
            string startTime = dateTime.ToString("yyyy-MM-ddTHH:mm:ss");

            // Reads Value from the bound anonymous items through dynamic. Duration is in minutes,
            // so 1 hour and 45 minutes gives 105.
            int hours = ((dynamic)cmbDurationHour.SelectedItem).Value;
            int minutes = ((dynamic)cmbDurationMinute.SelectedItem).Value;
            int duration = (hours * 60) + minutes;

            // Join before host and PMI count only on internal plans, where their boxes are
            // visible; letting people join before the host also turns the waiting room off.
            if (alvonia.Properties.Settings.Default.tInternalPlan)
            {
                joinbeforehost = chkJoinBeforeHost.Checked;
                usePmi = chkUsePMI.Checked;

                if (joinbeforehost)
                {
                    waitingRoom = false;
                }
            }

            bool muteUponEntry = false;
            int meetingType = 2;
            // Recurring meetings are sent as type 8 with PMI forced off, all others as type 2;
            // scheduleMeeting attaches the recurrence block only for type 8.
            if (chkRecurringMeeting.Checked == true)
            {
                meetingType = 8;
                usePmi = false;
            }
            else
            {
                meetingType = 2;
            }

            if (chkRecurringMeeting.Checked == true)
            {
                recurrenceType = (int)cmbRecurrence.SelectedValue;
                
                // The end date uses the same format as the start but carries whatever time of day
                // the end picker holds, not the chosen start hour and minute.
                recurrenceEndDate = dtpEndDate.Value.ToString("yyyy-MM-ddTHH:mm:ss");
                // Each interval list starts at 1, so index + 1 equals the number shown: index 2 in
                // the weekly list means every 3 weeks.
                repeatInterval = cmbRepeatEvery.SelectedIndex + 1;
                
                if ((int)cmbRecurrence.SelectedValue == 2) // weekly
                {
                    // Checked weekdays become a comma list numbered from Sunday = 1, so Monday and
                    // Wednesday give "2,4". The trailing comma is cut off, and with no box checked
                    // the string stays empty.
                    StringBuilder dayNumbers = new StringBuilder();

                    if (chkSun.Checked) dayNumbers.Append("1,");
                    if (chkMon.Checked) dayNumbers.Append("2,");
                    if (chkTue.Checked) dayNumbers.Append("3,");
                    if (chkWed.Checked) dayNumbers.Append("4,");
                    if (chkThu.Checked) dayNumbers.Append("5,");
                    if (chkFri.Checked) dayNumbers.Append("6,");
                    if (chkSat.Checked) dayNumbers.Append("7,");

                    if (dayNumbers.Length > 0) dayNumbers.Length--;

                    weeklyDays = dayNumbers.ToString();
                }
                if ((int)cmbRecurrence.SelectedValue == 3) // Monthly
                {
                    // Sends either a day of the month from 1 to 31 or a week ordinal plus weekday;
                    // the pair that is not used stays 0.
                    if (rbMonthDay.Checked)
                    {
                        monthlyDay = Convert.ToInt32(this.cmbMonthDay.Text); 
                    }
                    else
                    {
                        monthlyWeek = (int)this.cmbMonthWeek.SelectedValue;
                        monthlyWeekDay = (int)this.cmbMonthWeekDay.SelectedValue;
                    }
                }
               
            }
            ScheduledRes response = await scheduleMeeting(
               alvonia.Properties.Settings.Default.tZoomUserId,
                alvonia.Properties.Settings.Default.tContRef,
                alvonia.Properties.Settings.Default.tTmCustomerId,
                txtMeetingTitle.Text,
                startTime,
                cmbTimezone.Text,
                duration,
                txtPassword.Text,
                meetingType,
                usePmi,
                chkHostVideo.Checked,
                chkParticipantVideo.Checked,
                waitingRoom,
                joinbeforehost,
                muteUponEntry,
                recurrenceEndDate,
                repeatInterval,
                recurrenceType,
                weeklyDays,
                monthlyWeek,
                monthlyWeekDay,
                monthlyDay
                );

           // On success a green toast appears and the dialog closes with OK. Two seconds later the
           // Outlook appointment is built from this form's controls and the server's email body
           // and join URL.
           if(response.status == true)
            {
                ShowToasterMessage("Schedule Success", Color.Green);
                DialogResult = DialogResult.OK;
                Close();
                await Task.Delay(2000);
                CreateOutlookAppointment(response.emailBody, response.data.joinURL);
            }
        }

        /// <summary>
        /// Fetches the timezone list with a GET to ApiUriManager.TimeZone, sending the saved token
        /// as the authorization header. A missing token, a network failure, a timeout, any status
        /// other than 200 and any exception all end in a one-entry UTC list, so the result is never
        /// null; for 401 and 403 that fallback keeps their status code.
        /// </summary>
        public static async Task<timeZone> LoadTimeZone()
        {
            try
            {
                // Replaces the process-wide protocol setting with TLS 1.2 alone before each call,
                // affecting later connections too, not only this request.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                var handler = new HttpClientHandler
                {
                    UseDefaultCredentials = false
                };

                // Each call creates its own handler and client, and both are disposed when the
                // block ends.
                using (handler)
                using (var client = new HttpClient(handler))
                {
                    var request = new HttpRequestMessage
                    {
                        Method = HttpMethod.Get,
                        RequestUri = new Uri(ApiUriManager.TimeZone)
                    };

                    // Add the authorization token header
                    if (!string.IsNullOrEmpty(alvonia.Properties.Settings.Default.tToken))
                    {
                        request.Headers.Add("authorization", alvonia.Properties.Settings.Default.tToken);
                    }
                    else
                    {
                        Console.WriteLine("Authorization token is missing.");
                        return GetDefaultTimeZone(); // Return default value if token is missing
                    }

                    HttpResponseMessage response;
                    try
                    {
                        // A timeout surfaces as TaskCanceledException and is handled the same way
                        // as a failed request.
                        response = await client.SendAsync(request).ConfigureAwait(false);
                    }
                    catch (HttpRequestException httpEx)
                    {
                        Console.WriteLine("HTTP request failed: " + httpEx.Message);
                        return GetDefaultTimeZone(); // Return default value if request fails
                    }
                    catch (TaskCanceledException tce)
                    {
                        Console.WriteLine("Request timed out: " + tce.Message);
                        return GetDefaultTimeZone(); // Return default value if request times out
                    }

                    switch (response.StatusCode)
                    {
                        case HttpStatusCode.OK:
                            var data = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                            var result = JsonConvert.DeserializeObject<timeZone>(data);
                            // A body of null deserializes to null, so this assignment throws; the
                            // general catch then shows a message box and returns the UTC fallback.
                            result.StatusCode = response.StatusCode; // Add status code to the response
                            return result;
                        case HttpStatusCode.Unauthorized:
                            return GetDefaultTimeZone(HttpStatusCode.Unauthorized);
                        case HttpStatusCode.Forbidden:
                            return GetDefaultTimeZone(HttpStatusCode.Forbidden);
                        default:
                            return GetDefaultTimeZone(); // Return default value for unexpected status codes
                    }
                }
            }
            catch (WebException wex)
            {
                // Each of these catches logs, shows a message box and then falls through to the
                // UTC fallback at the end.
                LogHelper.WriteLog("WebException: " + wex.Message);
                System.Windows.Forms.MessageBox.Show("WebException: " + wex.Message);
            }
            catch (System.Net.Sockets.SocketException socketEx)
            {
                LogHelper.WriteLog("SocketException: " + socketEx.Message);
                System.Windows.Forms.MessageBox.Show("SocketException: " + socketEx.Message);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("Error resetting password: " + ex.Message);
                System.Windows.Forms.MessageBox.Show("Error resetting password: " + ex.Message);
            }
            return GetDefaultTimeZone(); // Return default value in case of error
        }

        // Method to return a default timeZone object
        private static timeZone GetDefaultTimeZone()
        {
            return new timeZone
            {
                timeZoneArray = new List<TimeZoneArray>
        {
            new TimeZoneArray
            {
                timezoneId = 1,
                timezoneName = "UTC",
                timezoneText = "+00:00",
                userTimeZoneOffset = 0
            }
        },
                StatusCode = HttpStatusCode.BadRequest
            };
        }
        /// <summary>
        /// The same UTC fallback, tagged with the status passed in, so a 401 or 403 response stays
        /// visible on the result.
        /// </summary>
        private static timeZone GetDefaultTimeZone(HttpStatusCode statusCode)
        {
            return new timeZone
            {
                timeZoneArray = new List<TimeZoneArray>
        {
            new TimeZoneArray
            {
                timezoneId = 1,
                timezoneName = "UTC",
                timezoneText = "+00:00",
                userTimeZoneOffset = 0
            }
        },
                StatusCode = statusCode
            };
        }

        /// <summary>
        /// Traces a one-pixel rounded outline inside the control. Each AddArc gets a radius-sized
        /// box, so a corner curve spans radius pixels across. The rectangle is one pixel smaller
        /// than the control, so the right and bottom edges are drawn inside it. Example: a 100 by
        /// 20 control with radius 10 puts the corner boxes at x 0 and 89 and y 0 and 9.
        /// </summary>
        private void DrawRoundedTextBoxBorder(System.Drawing.Graphics g, Control control, int radius)
        {
            using (Pen borderPen = new Pen(Color.Black, 1))
            {
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

                // Get the bounds of the TextBox
                Rectangle r = new Rectangle(0, 0, control.Width - 1, control.Height - 1);

                // Create a path for the rounded border
                using (System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath())
                {
                    path.AddArc(r.X, r.Y, radius, radius, 180, 90); // Top-left corner
                    path.AddArc(r.Width - radius, r.Y, radius, radius, 270, 90); // Top-right corner
                    path.AddArc(r.Width - radius, r.Height - radius, radius, radius, 0, 90); // Bottom-right corner
                    path.AddArc(r.X, r.Height - radius, radius, radius, 90, 90); // Bottom-left corner
                    path.CloseFigure();

                    // Draw the rounded border
                    g.DrawPath(borderPen, path);
                }
            }
        }

        /// <summary>
        /// Shows a borderless, topmost 300 by 50 pop-up centred on the screen under the mouse
        /// pointer. It fades in, holds and fades out on a 50 ms UI timer, then closes and disposes
        /// itself. It does not depend on the calling form, so a caller can close right after
        /// showing it.
        /// </summary>
        private void ShowToasterMessage(string message, Color foreColor)
        {
            Form toaster = new Form
            {
                FormBorderStyle = FormBorderStyle.None,
                BackColor = Color.FromArgb(240, 240, 240),
                Size = new Size(300, 50),
                StartPosition = FormStartPosition.Manual,
                TopMost = true,
                Opacity = 0
            };

            // Example: a 1920 by 1040 working area at 0,0 puts the pop-up at 810, 495.
            Rectangle workingArea = Screen.FromPoint(Cursor.Position).WorkingArea;
            toaster.Location = new Point(
                workingArea.Left + (workingArea.Width - toaster.Width) / 2,
                workingArea.Top + (workingArea.Height - toaster.Height) / 2
            );

            Label messageLabel = new Label
            {
                Text = message,
                ForeColor = foreColor,
                Font = new Font("MTN Brighter Sans", 9),
                TextAlign = ContentAlignment.MiddleCenter,
                Dock = DockStyle.Fill
            };
            toaster.Controls.Add(messageLabel);

            // Rounds the pop-up's corners with a 15-pixel ellipse. Region.FromHrgn copies the
            // region, so the handle is freed at once.
            IntPtr roundRegion = CreateRoundRectRgn(0, 0, toaster.Width, toaster.Height, 15, 15);
            toaster.Region = Region.FromHrgn(roundRegion);
            DeleteObject(roundRegion);

            // One counter drives three phases. In phase 0, opacity rises by 0.1 a tick, reaching
            // full after about ten ticks. Phase 1 uses up one tick after the hold. In phase 2,
            // opacity falls by 0.1 a tick until it reaches 0.
            System.Windows.Forms.Timer fadeTimer = new System.Windows.Forms.Timer { Interval = 50 };
            int fadeStep = 0;

            // Shown at opacity 0, so nothing is visible until the timer starts raising it.
            toaster.Show();
            fadeTimer.Tick += async (s, e) =>
            {
                if (fadeStep == 0)
                {
                    toaster.Opacity += 0.1;
                    if (toaster.Opacity >= 1)
                    {
                        fadeStep = 1;
                        // The timer is paused for the three-second hold, then fading out starts.
                        fadeTimer.Stop();
                        await Task.Delay(3000);
                        fadeTimer.Start();
                    }
                }
                else if (fadeStep == 1)
                {
                    fadeStep = 2;
                }
                else if (fadeStep == 2)
                {
                    toaster.Opacity -= 0.1;
                    if (toaster.Opacity <= 0)
                    {
                        fadeTimer.Stop();
                        toaster.Close();
                        toaster.Dispose();
                    }
                }
            };
            fadeTimer.Start();
        }

        /// <summary>
        /// Sets the start controls from the current UTC time shifted by the saved
        /// tUserTimeZoneOffset minutes. RoundOffDateTime then rounds that up to the next quarter
        /// hour and overwrites the values set here.
        /// </summary>
        private void SetDateTime()
        {
            DateTime localdate = DateTime.UtcNow.AddMinutes(alvonia.Properties.Settings.Default.tUserTimeZoneOffset);

            cmbStartHour.SelectedItem = localdate.Hour.ToString("D2");
            cmbStartMinute.SelectedItem = localdate.Minute.ToString("D2");
            dtpStartDate.Value = localdate;

            RoundOffDateTime(localdate);
        }

        /// <summary>
        /// Rounds a time up to the next quarter hour and drops seconds and milliseconds. Example:
        /// 15:37:20.500 leaves remainder 7, so 8 minutes are added, giving 15:45:20.500, and
        /// stripping seconds and milliseconds leaves 15:45:00. 15:30:00.000 is kept, but 15:30:05
        /// moves to 15:45. Crossing midnight moves the date too: 23:50 becomes 00:00 of the next
        /// day.
        /// </summary>
        private void RoundOffDateTime(DateTime inDate)
        {
            int minsToAdd, remainingSecs, remainingMS;
            DateTime roundedDate;


            int remainMins = inDate.Minute % 15;
            if (remainMins == 0 && inDate.Second == 0 && inDate.Millisecond == 0)
                minsToAdd = 0;
            else
                minsToAdd = 15 - remainMins;

            roundedDate = inDate.AddMinutes(minsToAdd);
            remainingSecs = inDate.Second;

            roundedDate = roundedDate.AddSeconds(-remainingSecs);

            remainingMS = inDate.Millisecond;
            roundedDate = roundedDate.AddMilliseconds(-remainingMS);

            // Setting the date picker first raises DtpStartDate_ValueChanged, which resets a
            // visible end date; the hour and minute selections are set after that.
            dtpStartDate.Value = roundedDate;
            cmbStartHour.SelectedItem = roundedDate.Hour.ToString("D2");
            cmbStartMinute.SelectedItem = roundedDate.Minute.ToString("D2");
        }

        /// <summary>
        /// Treats the zone's userTimeZoneOffset as minutes from UTC, so changing zone resets the
        /// start to the next quarter hour of that zone's current time. Example: offset 330 at 10:07
        /// UTC gives 15:37, which rounds to 15:45.
        /// </summary>
        private void CmbTimezone_SelectedIndexChanged(object sender, EventArgs e)
        {
            DateTime localdate = DateTime.UtcNow.AddMinutes(Convert.ToDouble(cmbTimezone.SelectedValue));
            RoundOffDateTime(localdate);
        }

        /// <summary>
        /// Posts the meeting as JSON to ApiUriManager.ScheduleMeeting with the saved token and
        /// returns the parsed ScheduledRes on 200 or 201. Every other path shows a message box and
        /// returns the new, unfilled ScheduledRes created at the top. Those paths are a missing
        /// token, network errors, timeouts, 401, 403, other statuses and parse failures.
        /// </summary>
        public static async Task<ScheduledRes> scheduleMeeting(
       string zoomUserId,
       string contractRef,
       int tmCustomerId,
       string topic,
       string startTime,
       string timezone,
       int duration,
       string password,
       int type,
       bool use_pmi,
       bool host_video,
       bool participant_video,
       bool waiting_room,
       bool join_before_host,
       bool mute_upon_entry,
       string end_date_time,
       int repeat_interval,
        int recurrence_type,
        string weekly_days,
        int monthly_week,
        int monthly_week_day,
        int monthly_day
        )
        {
            ScheduledRes res = new ScheduledRes();

            try
            {
                // Set supported protocols
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                var handler = new HttpClientHandler
                {
                    UseDefaultCredentials = false
                };

                using (handler)
                using (var client = new HttpClient(handler))
                {

                    // First and last name come from the application settings rather than from
                    // parameters; language is fixed at 1 and auto recording at "cloud".
                    var payload = new spPayload
                    {
                        zoomUserId = zoomUserId,
                        contractRef = contractRef,
                        tmCustomerId = tmCustomerId,
                        topic = topic,
                        startTime = startTime,
                        first_name = alvonia.Properties.Settings.Default.tFirstName,
                        last_name = alvonia.Properties.Settings.Default.tLastName,
                        language = 1,
                        timezone = timezone,
                        duration = duration,
                        password = password,
                        type = type,
                        settings = new spSettings
                        {
                            host_video = host_video,
                            participant_video = participant_video,
                            join_before_host = join_before_host,
                            auto_recording = "cloud",
                            waiting_room = waiting_room,
                            use_pmi = use_pmi
                        }
                    };
                    // Add recurrence payload

                    if (type == 8)
                    {
                        // Added only when the type is 8; for any other type the payload's
                        // recurrence is left unset.
                        payload.recurrence = new spRecurrence
                        {
                            end_date_time = end_date_time,
                            repeat_interval = repeat_interval,
                            type = recurrence_type,
                            weekly_days = weekly_days,
                            monthly_week = monthly_week,
                            monthly_week_day = monthly_week_day,
                            monthly_day = monthly_day
                        };
                    }

                    string json = JsonConvert.SerializeObject(payload);
                    var request = new HttpRequestMessage
                    {
                        Method = HttpMethod.Post,
                        RequestUri = new Uri(ApiUriManager.ScheduleMeeting),
                        Content = new StringContent(json, Encoding.UTF8, "application/json")
                    };

                    // A missing token stops the call before anything is sent, with a message box
                    // and the unfilled result.
                    if (!string.IsNullOrEmpty(alvonia.Properties.Settings.Default.tToken))
                    {
                        request.Headers.Add("authorization", alvonia.Properties.Settings.Default.tToken);
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show("Missing auth token.");
                        return res;
                    }

                    HttpResponseMessage response;
                    try
                    {
                        response = await client.SendAsync(request).ConfigureAwait(false);
                    }
                    catch (HttpRequestException httpEx)
                    {
                        System.Windows.Forms.MessageBox.Show("HTTP error: " + httpEx.Message);
                        return res;
                    }
                    catch (TaskCanceledException tce)
                    {
                        System.Windows.Forms.MessageBox.Show("Request timeout: " + tce.Message);
                        return res;
                    }

                    switch (response.StatusCode)
                    {
                        case HttpStatusCode.OK:
                        case HttpStatusCode.Created:
                            var result = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                            try
                            {
                                // Only a JsonException from a malformed body is caught here; any
                                // other exception reaches the outer catch.
                                res = JsonConvert.DeserializeObject<ScheduledRes>(result);
                                return res;
                            }
                            catch (JsonException jex)
                            {
                                System.Windows.Forms.MessageBox.Show("Response parsing failed: " + jex.Message);
                                return res;
                            }

                        // These cases only show a message and then break out to return the
                        // unfilled result.
                        case HttpStatusCode.Unauthorized:
                            System.Windows.Forms.MessageBox.Show("401 Unauthorized: Token expired or invalid.");
                            break;

                        case HttpStatusCode.Forbidden:
                            System.Windows.Forms.MessageBox.Show("403 Forbidden: You don't have permission.");
                            break;

                        default:
                            System.Windows.Forms.MessageBox.Show($"Unexpected error: {(int)response.StatusCode} - {response.StatusCode}");
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Unexpected error: " + ex.Message);
            }

            return res;
        }

        /// <summary>
        /// Clears the saved login name, token, contract and customer, Zoom account, timezone, name
        /// and plan settings, then persists the cleared values with Save.
        /// </summary>
        private static void ResetProperties()
        {
            alvonia.Properties.Settings.Default.tEmanresu = string.Empty;
            alvonia.Properties.Settings.Default.tDwp = string.Empty;
            alvonia.Properties.Settings.Default.tToken = string.Empty;
            alvonia.Properties.Settings.Default.tContRef = string.Empty;
            alvonia.Properties.Settings.Default.tTmCustomerId = 0;
            alvonia.Properties.Settings.Default.tZoomEmail = string.Empty;
            alvonia.Properties.Settings.Default.tTimeZone = string.Empty;
            alvonia.Properties.Settings.Default.tZoomUserId = string.Empty;
            alvonia.Properties.Settings.Default.tZoomName = string.Empty;
            alvonia.Properties.Settings.Default.tUserTimeZoneOffset = 0;
            alvonia.Properties.Settings.Default.tFirstName = string.Empty;
            alvonia.Properties.Settings.Default.tLastName = string.Empty;
            alvonia.Properties.Settings.Default.tInternalPlan = false;
            alvonia.Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Clears the saved settings, sets DialogResult to OK, opens a new LoginForm and then
        /// closes this form.
        /// </summary>
        private void RedirectToLogin()
        {
            ResetProperties();
            this.DialogResult = DialogResult.OK;
            LoginForm loginForm = new LoginForm(null);
            loginForm.Show();
            this.Close();
        }
        /// <summary>
        /// Creates an Outlook appointment through COM from this form's controls, with the server's
        /// email body as its body and the join URL as its location, saves it and displays it
        /// without blocking.
        /// </summary>
        private void CreateOutlookAppointment(string emailBody, string joinurl)
        {
            Microsoft.Office.Interop.Outlook.Application outlookApp = new Microsoft.Office.Interop.Outlook.Application();
            Microsoft.Office.Interop.Outlook.AppointmentItem appointment = (Microsoft.Office.Interop.Outlook.AppointmentItem)outlookApp.CreateItem(Microsoft.Office.Interop.Outlook.OlItemType.olAppointmentItem);

            appointment.Subject = this.txtMeetingTitle.Text;

            // Convert IANA TimeZone to Windows Readable TimeZone
            string WindowTimeZoneId = TZConvert.IanaToWindows(this.cmbTimezone.Text);
            // The combo's zone name, converted to a Windows zone id, is the key both for Outlook's
            // TimeZones collection and for the TimeZoneInfo lookup.
            Microsoft.Office.Interop.Outlook.TimeZone outlookTimeZone = outlookApp.TimeZones[WindowTimeZoneId];

            // Convert start_time to UTC time
            DateTime localStartTime = DateTime.SpecifyKind(dtpStartDate.Value.Date + new TimeSpan(int.Parse(cmbStartHour.Text), int.Parse(cmbStartMinute.Text), 0), DateTimeKind.Unspecified);
            // The end picker's value becomes the recurrence pattern's end date, not the meeting's
            // end; the meeting's length is set through Duration below.
            DateTime localEndTime = DateTime.SpecifyKind(dtpEndDate.Value, DateTimeKind.Unspecified);
            TimeZoneInfo localTimeZone = TimeZoneInfo.FindSystemTimeZoneById(WindowTimeZoneId);
            DateTime time_to_utc = TimeZoneInfo.ConvertTimeToUtc(localStartTime, localTimeZone);

            // The start keeps DateTimeKind.Unspecified and is paired with StartTimeZone, so
            // Outlook reads it as wall-clock time in the chosen zone.
            appointment.Start = localStartTime;
            appointment.StartTimeZone = outlookTimeZone;
            appointment.EndTimeZone = outlookTimeZone;
            int hours = ((dynamic)this.cmbDurationHour.SelectedItem).Value;
            int minutes = ((dynamic)this.cmbDurationMinute.SelectedItem).Value;
            int duration = (hours * 60) + minutes;
            // Duration is in minutes, computed the same way as in BtnSave_Click.
            appointment.Duration = duration;

            if (this.chkRecurringMeeting.Checked)
            {
                // The pattern takes its type, interval and end date from the same controls the
                // request used.
                Microsoft.Office.Interop.Outlook.RecurrencePattern recurrencePattern = appointment.GetRecurrencePattern();

                switch ((int)this.cmbRecurrence.SelectedValue)
                {
                    case 1: // Daily
                        recurrencePattern.RecurrenceType = Microsoft.Office.Interop.Outlook.OlRecurrenceType.olRecursDaily;
                        break;
                    case 2: // Weekly
                        recurrencePattern.RecurrenceType = Microsoft.Office.Interop.Outlook.OlRecurrenceType.olRecursWeekly;
                        recurrencePattern.DayOfWeekMask = GetDayOfWeekMask();
                        break;
                    case 3: // Monthly
                        // By day number, monthly recurrence uses olRecursMonthly with DayOfMonth.
                        // By week, it uses olRecursMonthNth, with Instance set from the ordinal
                        // code and one weekday flag.
                        if (this.rbMonthDay.Checked)
                        {
                            recurrencePattern.RecurrenceType = Microsoft.Office.Interop.Outlook.OlRecurrenceType.olRecursMonthly;
                            recurrencePattern.DayOfMonth = int.Parse(this.cmbMonthDay.Text);
                        }
                        else
                        {
                            recurrencePattern.RecurrenceType = Microsoft.Office.Interop.Outlook.OlRecurrenceType.olRecursMonthNth;
                            recurrencePattern.Instance = (int)this.cmbMonthWeek.SelectedValue;
                            recurrencePattern.DayOfWeekMask = GetDayOfWeekMaskMonthly();
                        }
                        break;
                }
                // The interval is parsed from the list's text, which equals the SelectedIndex + 1
                // sent to the server.
                recurrencePattern.Interval = int.Parse(this.cmbRepeatEvery.Text);
                recurrencePattern.PatternEndDate = localEndTime;
            }

            appointment.MeetingStatus = Microsoft.Office.Interop.Outlook.OlMeetingStatus.olMeeting;
            appointment.Body = emailBody;
            appointment.Location = joinurl;

            // The item is saved before Display(false) opens its window without waiting; the
            // appointment and application wrappers are released after that.
            appointment.Save();
            appointment.Display(false);
            Marshal.ReleaseComObject(appointment);
            Marshal.ReleaseComObject(outlookApp);
        }
        
        /// <summary>
        /// ORs together one Outlook flag for each checked weekday box; with no box checked the mask
        /// is 0.
        /// </summary>
        private Microsoft.Office.Interop.Outlook.OlDaysOfWeek GetDayOfWeekMask()
        {
            Microsoft.Office.Interop.Outlook.OlDaysOfWeek dayMask = 0;
            if (this.chkSun.Checked) dayMask |= Microsoft.Office.Interop.Outlook.OlDaysOfWeek.olSunday;
            if (this.chkMon.Checked) dayMask |= Microsoft.Office.Interop.Outlook.OlDaysOfWeek.olMonday;
            if (this.chkTue.Checked) dayMask |= Microsoft.Office.Interop.Outlook.OlDaysOfWeek.olTuesday;
            if (this.chkWed.Checked) dayMask |= Microsoft.Office.Interop.Outlook.OlDaysOfWeek.olWednesday;
            if (this.chkThu.Checked) dayMask |= Microsoft.Office.Interop.Outlook.OlDaysOfWeek.olThursday;
            if (this.chkFri.Checked) dayMask |= Microsoft.Office.Interop.Outlook.OlDaysOfWeek.olFriday;
            if (this.chkSat.Checked) dayMask |= Microsoft.Office.Interop.Outlook.OlDaysOfWeek.olSaturday;
            return dayMask;
        }
        
        /// <summary>
        /// Turns weekday code 1 to 7 into one flag. Sunday, code 1, gives 1 &lt;&lt; 0 = 1
        /// (olSunday); Saturday, code 7, gives 1 &lt;&lt; 6 = 64 (olSaturday).
        /// </summary>
        private Microsoft.Office.Interop.Outlook.OlDaysOfWeek GetDayOfWeekMaskMonthly()
        {
            int dayNumber = (int)this.cmbMonthWeekDay.SelectedValue;
            return (Microsoft.Office.Interop.Outlook.OlDaysOfWeek)(1 << (dayNumber - 1));
        }

        /// <summary>
        /// Reports connectivity as a status flag plus a message that the callers show in a red
        /// toast. Exceptions become status false with their text and are not rethrown.
        /// </summary>
        public static internetResponse IsInternetConnected()
        {
            internetResponse response = new internetResponse();
            try
            {
                System.Net.NetworkInformation.PingReply reply;
                // An ICMP echo to the pingHost setting. It blocks the calling thread, the UI thread
                // here, until a reply or the default timeout. A network that drops ICMP is
                // reported as offline.
                using (var pingSender = new System.Net.NetworkInformation.Ping())
                    reply = pingSender.Send(alvonia.Properties.Settings.Default.pingHost);

                // Any status other than Success, a timeout for example, is reported as offline,
                // with that status named in the message.
                if (reply != null && reply.Status == System.Net.NetworkInformation.IPStatus.Success)
                {
                    response.status = true;
                    response.message = "Internet connection is available.";
                }
                else
                {
                    response.status = false;
                    response.message = $"Ping failed with status: {reply.Status}";
                }
            }
            catch (System.Net.NetworkInformation.PingException ex)
            {
                response.status = false;
                response.message = "Ping failed with PingException: " + ex.Message;
            }
            catch (Exception ex)
            {
                response.status = false;
                response.message = "Ping failed with Exception: " + ex.Message;
            }

            return response;
        }

        /// <summary>
        /// Disposes components only when it is not null, then lets the base form dispose itself and
        /// its child controls.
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
        /// Sets only autoscaling, a 412 by 484 client size, the name and a caption. SetupForm later
        /// replaces the size and caption, so these remain only when the constructor returns early
        /// after a failed ping.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(412, 484);
            this.Name = "MeetingSchedulerForm";
            this.Text = "MeetingSchedulerForm";
            this.ResumeLayout(false);
        }
    }
}

using System.IO;
using System.Runtime.InteropServices;
using alvonia.Properties;
using Office = Microsoft.Office.Core;

namespace alvonia
{
    /// <summary>
    /// The add-in's ribbon (Office ribbon XML). Sign-in opens LoginForm; scheduling opens
    /// MeetingSchedulerForm and is enabled only while a session is stored.
    /// </summary>
    [ComVisible(true)]
    public class Ribbon1 : Office.IRibbonExtensibility
    {
        private Office.IRibbonUI ribbon;

        public string GetCustomUI(string ribbonID)
        {
            using (var reader = new StreamReader(Resources.Read("alvonia.Ribbon1.xml")))
                return reader.ReadToEnd();
        }

        public void Ribbon_Load(Office.IRibbonUI ribbonUI)
        {
            ribbon = ribbonUI;
        }

        /// <summary>Asks the host to read the buttons' labels and states again, e.g. after sign-in.</summary>
        public void UpdateRibbonButtons()
        {
            ribbon?.Invalidate();
        }

        public string GetLabel(Office.IRibbonControl control)
        {
            switch (control.Id)
            {
                case "btnLogin": return LResources.Button.Login;
                case "btnScheduleMeeting": return LResources.Title.ScheduleMeeting;
                default: return LResources.Title.Videoconferencia;
            }
        }

        public bool GetScheduleEnabled(Office.IRibbonControl control)
        {
            return !string.IsNullOrEmpty(Settings.Default.tToken);
        }

        public void OnLoginClick(Office.IRibbonControl control)
        {
            using (var loginForm = new LoginForm(this))
                loginForm.ShowDialog();
        }

        /// <summary>Not disposed: BtnSave_Click reads the form's controls after it closes.</summary>
        public void OnScheduleMeetingClick(Office.IRibbonControl control)
        {
            new MeetingSchedulerForm().ShowDialog();
        }
    }
}

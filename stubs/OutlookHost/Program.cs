// Stand-in for Outlook, the add-in's host. It creates Ribbon1 as Outlook does, reads its ribbon
// XML, draws the buttons on a plain window and calls their callbacks by name. It also serves the
// Windows time-zone ids that the add-in looks up, which this machine's tz database lacks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using alvonia;
using Microsoft.Office.Core;
using TimeZoneConverter;

namespace OutlookHost
{
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            ServeWindowsTimeZones();
            Application.EnableVisualStyles();
            Application.Run(new RibbonWindow(new Ribbon1()));
        }

        /// <summary>
        /// Lays this machine's tz files under their IANA ids and their Windows ids in one folder and
        /// points TZDIR at it, so TimeZoneInfo finds "Eastern Standard Time" as Windows does.
        /// </summary>
        public static void ServeWindowsTimeZones(string zoneinfo = "/usr/share/zoneinfo")
        {
            string folder = Path.Combine(Path.GetTempPath(), "outlookhost-zoneinfo");
            var names = TZConvert.KnownIanaTimeZoneNames.Select(iana => (iana, iana))
                .Concat(TZConvert.KnownWindowsTimeZoneIds.Select(windows => (TZConvert.WindowsToIana(windows), windows)));
            foreach (var (iana, name) in names)
            {
                string source = Path.Combine(zoneinfo, iana), target = Path.Combine(folder, name);
                if (!File.Exists(source)) continue;
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(source, target, true);
            }
            Environment.SetEnvironmentVariable("TZDIR", folder);
        }
    }

    /// <summary>The ribbon as drawn by the host: one button per ribbon-XML button.</summary>
    public class RibbonWindow : Form, IRibbonUI
    {
        private readonly object addin;
        private readonly List<(Button button, XElement element, RibbonControl control)> buttons = new List<(Button, XElement, RibbonControl)>();

        public RibbonWindow(IRibbonExtensibility addin)
        {
            this.addin = addin;
            Text = "Outlook";
            Size = new System.Drawing.Size(420, 140);
            var panel = new FlowLayoutPanel { Dock = DockStyle.Fill };
            Controls.Add(panel);

            XElement root = XDocument.Parse(addin.GetCustomUI("Microsoft.Outlook.Explorer")).Root;
            foreach (var element in root.Descendants(root.Name.Namespace + "button"))
            {
                var entry = (button: new Button { AutoSize = true, Height = 60 }, element, control: new RibbonControl((string)element.Attribute("id")));
                entry.button.Click += (s, e) => Call(entry.element, "onAction", entry.control);
                buttons.Add(entry);
                panel.Controls.Add(entry.button);
            }
            ReadButtons();
            Call(root, "onLoad", this);
        }

        void IRibbonUI.Invalidate() => ReadButtons();

        /// <summary>Reads each button's label and enabled state, through its callbacks where it names them.</summary>
        public void ReadButtons()
        {
            foreach (var (button, element, control) in buttons)
            {
                button.Text = (string)(Call(element, "getLabel", control) ?? (string)element.Attribute("label"));
                button.Enabled = (bool)(Call(element, "getEnabled", control) ?? true);
            }
        }

        private object Call(XElement element, string callback, object argument)
        {
            string method = (string)element.Attribute(callback);
            return method == null ? null : addin.GetType().GetMethod(method).Invoke(addin, new[] { argument });
        }
    }

    public class RibbonControl : IRibbonControl
    {
        public RibbonControl(string id) { Id = id; }
        public string Id { get; }
        public object Context => null;
        public string Tag => null;
    }
}

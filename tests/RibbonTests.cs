/*
 * Checks that the ribbon XML and Ribbon1 agree. Every onLoad, onAction, getEnabled and getLabel
 * attribute in the Outlook Explorer ribbon must name a Ribbon1 method that takes a single
 * IRibbonUI (onLoad) or IRibbonControl parameter. Then, on the UI thread through Ui.Run, it hosts
 * the ribbon in a window and checks that the Schedule Meeting button's Enabled state follows
 * Settings.Default.tToken.
 */
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using alvonia;
using alvonia.Properties;
using Microsoft.Office.Core;
using Xunit;

namespace tests
{
    public class RibbonTests
    {
        [Fact]
        public void EveryRibbonCallbackExistsAndScheduleFollowsTheStoredSession()
        {
            var ribbon = new Ribbon1();
            XElement root = XDocument.Parse(ribbon.GetCustomUI("Microsoft.Outlook.Explorer")).Root;
            var callbacks = root.DescendantsAndSelf().Attributes()
                .Where(a => new[] { "onLoad", "onAction", "getEnabled", "getLabel" }.Contains(a.Name.LocalName)).ToList();
            // The XML must hold exactly seven such callback attributes, so adding or removing one
            // there means changing this count.
            Assert.Equal(7, callbacks.Count);
            foreach (var callback in callbacks)
            {
                // GetMethod with only a name returns public methods alone and throws
                // AmbiguousMatchException if the name is overloaded.
                var method = typeof(Ribbon1).GetMethod(callback.Value);
                Assert.NotNull(method);
                var expected = callback.Name.LocalName == "onLoad" ? typeof(IRibbonUI) : typeof(IRibbonControl);
                Assert.Equal(new[] { expected }, method.GetParameters().Select(p => p.ParameterType));
            }

            Ui.Run(() =>
            {
                Settings.Default.tToken = "";
                var window = new OutlookHost.RibbonWindow(ribbon);
                window.Show();
                // Controls[0] is taken to hold the ribbon buttons, and Single fails if no button,
                // or more than one, carries the Schedule Meeting label.
                var schedule = window.Controls[0].Controls.Cast<Button>().Single(b => b.Text == LResources.Title.ScheduleMeeting);
                Assert.False(schedule.Enabled);

                Settings.Default.tToken = "a stored session";
                // Changing the token alone does not change Enabled here, so the ribbon is
                // refreshed explicitly before the check.
                ribbon.UpdateRibbonButtons();
                Assert.True(schedule.Enabled);
                window.Close();
            });
        }
    }
}

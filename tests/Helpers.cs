using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using alvonia;
using alvonia.Properties;
using MaterialSkin.Controls;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace tests
{
    /// <summary>
    /// The booking stand-in on a free port of 127.0.0.1, with the add-in's settings pointed at it
    /// and no stored session; the forms' art laid at their install paths, and the Windows zone ids
    /// served, as the start does.
    /// </summary>
    public class Service : IDisposable
    {
        public readonly BookingServer.Server Server;

        public Service()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Server = new BookingServer.Server(port);
            Server.Start();
            Settings.Default["apiBaseUrl"] = $"http://127.0.0.1:{port}/";
            Settings.Default["internetCheckUrl"] = $"http://127.0.0.1:{port}/";
            Settings.Default["pingHost"] = "127.0.0.1";
            Settings.Default.tToken = "";
            Settings.Default.appLanguage = "es";
        }

        /// <summary>Once for the run: the art and the time zones don't change between tests.</summary>
        static Service()
        {
            Directory.SetCurrentDirectory(Path.GetDirectoryName(typeof(Service).Assembly.Location));
            foreach (var (file, folder) in new[] { ("Logo.png", "Dallatec Outlook AddIn"), ("Logo.ico", "ZalneRia") })
            {
                Directory.CreateDirectory($"C:/Program Files/Weldavex/{folder}/Images");
                File.Copy(file, $"C:/Program Files/Weldavex/{folder}/Images/{file}", true);
            }
            OutlookHost.Program.ServeWindowsTimeZones();
        }

        public JObject User(string email) => Server.Users.Single(u => (string)u["email"] == email);

        public void Dispose() => Server.Stop();
    }

    public static class Ui
    {
        private static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();

        /// <summary>
        /// One UI thread for every test: WinForms under Mono marshals async continuations through a
        /// control made on the first thread that made one.
        /// </summary>
        static Ui()
        {
            var thread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                foreach (var body in work.GetConsumingEnumerable()) body();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        /// <summary>Runs the body on the UI thread and waits for it.</summary>
        public static void Run(Action body)
        {
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                work.Add(() =>
                {
                    try { body(); } catch (Exception e) { error = e; } finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
        }

        /// <summary>Processes the UI thread's messages until done, or fails after the timeout.</summary>
        public static void Pump(Func<bool> done, int seconds = 30)
        {
            var until = DateTime.Now.AddSeconds(seconds);
            while (!done())
            {
                if (DateTime.Now > until) throw new TimeoutException("The form did not get there in time.");
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Acts once on each form of type T as it shows, the way a user answers a dialog, and
        /// closes every message box after counting it.
        /// </summary>
        public static System.Windows.Forms.Timer Answer<T>(Action<T> act, List<string> messages = null) where T : Form
        {
            var done = new HashSet<Form>();
            var timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToList())
                {
                    if (form.GetType().Name == "MessageBoxForm")
                    {
                        messages?.Add(form.Text);
                        form.Close();
                    }
                    else if (form is T answered && done.Add(form))
                        act(answered);
                }
            };
            timer.Start();
            return timer;
        }

        public static T Field<T>(object owner, string name) =>
            (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);

        /// <summary>Types the user ID and password into a shown LoginForm and presses its sign-in button.</summary>
        public static void SignIn(LoginForm form, string user, string password)
        {
            Field<MaterialTextBox2>(form, "txtUsername").Text = user;
            Field<MaterialTextBox2>(form, "txtPassword").Text = password;
            Field<MaterialButton>(form, "btnLogin").PerformClick();
        }
    }
}

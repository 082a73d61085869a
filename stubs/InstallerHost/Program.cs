// Stand-in for Windows Installer's part in uninstalling the add-in: it hands the custom action
// data (/addinName=NAME) to the installer class and calls Uninstall, as the installer does.
using System;
using System.Collections;
using System.Configuration.Install;
using System.Linq;

namespace InstallerHost
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var context = new InstallContext();
            foreach (string arg in args.Where(a => a.StartsWith("/") && a.Contains("=")))
            {
                int equals = arg.IndexOf('=');
                context.Parameters[arg.Substring(1, equals - 1)] = arg.Substring(equals + 1);
            }
            var customAction = new CustomActionCleanup.CustomActionCleanup { Context = context };
            customAction.Uninstall(new Hashtable());
        }
    }
}

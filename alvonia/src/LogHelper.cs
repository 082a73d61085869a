using System;
using System.IO;

namespace alvonia
{
    public static class LogHelper
    {
        private static readonly string LogPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "alvonia", "alvonia.log");

        /// <summary>Appends a timestamped line to the log file; a failure to write is ignored.</summary>
        public static void WriteLog(string message)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(LogPath));
                File.AppendAllText(LogPath, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {message}{Environment.NewLine}");
            }
            catch { }
        }
    }
}

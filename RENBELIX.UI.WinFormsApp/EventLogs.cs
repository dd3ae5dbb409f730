/*
 * Writes timestamped event lines to one log file under the local application data folder; a shared
 * lock makes callers in this process append one line at a time.
 */
using System;
using System.IO;

namespace RENBELIX.FileWriter
{
    public static class EnumList
    {
        public enum EventKeys
        {
            E_UI
        }
    }

    /// <summary>Appends the utility's event lines to RENBELIX.log in the application data folder.</summary>
    public static class EventLogs
    {
        private static readonly object fileLock = new object();

        public static void Logger(string message, EnumList.EventKeys eventKey)
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RENBELIX");
            lock (fileLock)
            {
                // CreateDirectory does nothing when the folder already exists, so each call can
                // safely ensure it before appending.
                Directory.CreateDirectory(folder);
                File.AppendAllText(Path.Combine(folder, "RENBELIX.log"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + eventKey + " " + message + Environment.NewLine);
            }
        }
    }
}

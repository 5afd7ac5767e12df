// Replacement of the maker's logging library: appends to a log file in the user's application-data folder.
using System;
using System.IO;

namespace AbLog
{
    public class Log
    {
        public static readonly Log Instance = new Log();
        private readonly string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ElbeVex", "log.txt");

        private void Write(string level, string text)
        {
            lock (this)
            {
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.AppendAllText(path, DateTime.Now.ToString("s") + " " + level + " " + text + Environment.NewLine);
                }
                catch (Exception) { }
            }
        }

        public void Info(string text) { Write("INFO", text); }
        public void Error(Exception e) { Write("ERROR", e.ToString()); }
        public void Error(string text, Exception e) { Write("ERROR", text + " " + e); }
    }
}

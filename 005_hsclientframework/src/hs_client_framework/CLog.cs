using System;
using System.IO;

namespace hs_client_framework
{
    /// <summary>
    /// Static logger of the client: errors and infos go to two text files, each entry as a line
    /// with the time followed by the message. A null or empty path turns that file off, which is
    /// also the state before init.
    /// </summary>
    public class CLog
    {
        private static string myErrPath = null;
        private static string myInfoPath = null;
        private static readonly object myLock = new object();

        /// <summary>
        /// Existing files are kept; new entries are appended.
        /// </summary>
        public static void init(string _errorPath, string _infoPath)
        {
            myErrPath = _errorPath;
            myInfoPath = _infoPath;
        }

        public static void logError(string _msg)
        {
            writeEntry(myErrPath, _msg);
        }

        public static void logInfo(string _msg)
        {
            writeEntry(myInfoPath, _msg);
        }

        private static void writeEntry(string _path, string _msg)
        {
            try
            {
                if (_path != null && _path.Length > 0)
                {
                    lock (myLock)
                    {
                        using (StreamWriter sw = File.AppendText(_path))
                        {
                            sw.WriteLine("---------- " + DateTime.Now.ToString());
                            sw.WriteLine(_msg);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // just catching possible access exception within every thread
            }
        }
    }
}

/*
 * Collects timestamped lines in a shared buffer and appends them to a text file under the common
 * Documents folder after every call, optionally echoing them to the console. The buffer is cleared
 * only after the file write succeeds, so text from a failed write is written again with the next
 * message.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;

namespace GIMXEngine
{
    public static class Logger
    {
        /// <summary>
        /// When true, each flush also prints the pending buffer to the console.
        /// </summary>
        public static bool EnableConsoleMessages = false;

        /// <summary>
        /// Holds text not yet written to the file; it grows across calls until a write succeeds.
        /// </summary>
        private static StringBuilder msg = new StringBuilder();

        public static void LogMessage(string message)
        {
            msg.Append(string.Format("{0} {1} {2}", DateTime.Now, message, Environment.NewLine));
            LogToFile();
        }

        public static void LogError(Exception ex)
        {
            msg.Append(string.Format("{0} Error: {1} {2}", DateTime.Now, ex.Message, Environment.NewLine));
            LogToFile();
        }

        private static void LogToFile()
        {
            // If the Logs folder cannot be created, logging falls back to the application's base
            // directory.
            var directoryPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), "reWASD", "Logs");

            if (string.IsNullOrEmpty(directoryPath))
            {
                directoryPath = AppContext.BaseDirectory;
            }
            else if (!string.IsNullOrEmpty(directoryPath) && !Directory.Exists(directoryPath))
            {
                try
                {
                    Directory.CreateDirectory(directoryPath);
                }
                catch (Exception)
                {
                    directoryPath = AppContext.BaseDirectory;
                }
            }

            try
            {
                if (!string.IsNullOrEmpty(directoryPath))
                {
                    string pathToFile = Path.Combine(directoryPath, "reWASDHardwarelog.txt");
                    if (!File.Exists(pathToFile))
                    {
                        // Only the call that creates the file opens its ACL to Everyone with read
                        // and write access, so processes running under other accounts can append to the
                        // same log later.
                        File.CreateText(pathToFile).Close();
                        GrantAccess(pathToFile);
                    }
                    File.AppendAllText(pathToFile, msg.ToString());
                }

                if (EnableConsoleMessages)
                {
                    WriteToConsole(msg.ToString());
                }

                msg.Clear();
            }
            catch (Exception)
            {
            }
        }

        private static void WriteToConsole(string message)
        {
            Console.WriteLine(message);
        }

        /// <summary>
        /// WorldSid is the Everyone group; SetAccessRule replaces any existing allow rule for that
        /// identity with read and write only.
        /// </summary>
        private static void GrantAccess(string fullPath)
        {
            FileInfo dInfo = new FileInfo(fullPath);
            FileSecurity dSecurity = dInfo.GetAccessControl();
            dSecurity.SetAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), FileSystemRights.Read | FileSystemRights.Write, AccessControlType.Allow));
            dInfo.SetAccessControl(dSecurity);
        }
    }
}

/*
 * Appends timestamped lines to one log file under the ProgramData logs folder, with one lock so
 * threads never write to it at the same time. InitLog has to run first. It reads the encryption
 * flag, picks the .logdat or .txt path and stores it in LogPath; before that LogPath is null, so
 * the open fails and the record is dropped. Debug, Info and Error all lead to WriteLog, which
 * deletes the file once it passes 1 MiB and then appends the record encoded by
 * GetEncryptionForUTF8. I/O failures are swallowed and never reach the caller.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace PluginAPI
{
    /// <summary>
    /// Assist日志记录帮助类
    /// </summary>
    public class LogHelper
    {
        public static string _logPath = string.Empty;

        public static string LogPath
        {
            get;
            set;
        }

        public static StreamWriter streamwriter = null;
        public static object writeLock = new object();

        public static void Debug(string msg, params object[] data)
        {
            // Formats only when arguments are passed, so a message with literal braces and no
            // arguments is written as it is instead of throwing FormatException.
            if (data.Length > 0)
                WriteLog(string.Format(msg, data));
            else
                WriteLog(msg);
        }

        public static void Info(Exception ex)
        {
            // Keeps at most 150 characters of the message and 350 of the stack trace; a
            // 400-character message keeps its first 150, followed by "... " and the trace.
            int messageLong = ex.Message.Length > 150 ? 150 : ex.Message.Length;
            int stackTraceLong = ex.StackTrace.Length > 350 ? 350 : ex.StackTrace.Length;
            WriteLog("Error: " + ex.Message.Substring(0, messageLong) + "... " + ex.StackTrace.Substring(0, stackTraceLong));
        }

        public static void Info(string msg, params object[] data)
        {
            if (data.Length > 0)
                WriteLog(string.Format(msg, data));
            else
                WriteLog(msg);
        }
        public static void WriteLog(string msg)
        {

            WriteLog(msg, null);
        }

        public static void WriteLog(string message, StackTrace st)
        {
            // The size check, the open and the append all run under writeLock, so one thread
            // cannot delete the file while another is writing to it.
            lock (writeLock)
            {
                try
                {
                    // A file over 1048576 bytes is deleted here and recreated by the open below,
                    // so the log stays near 1 MiB plus one record.
                    LogCheckMaxSize();

                    // Each record is a millisecond timestamp, the managed thread id in brackets,
                    // then the message, ending in CRLF.
                    string logInfoMessage = String.Format("{0:yyyy-MM-dd HH:mm:ss.fff}[{1}] {2}", DateTime.Now, Thread.CurrentThread.ManagedThreadId, message);
                    logInfoMessage += "\r\n";
                    byte[] encryptionBytes = GetEncryptionForUTF8(logInfoMessage);
                    // OpenOrCreate together with Position = Length appends to the file, creating
                    // it if needed; the file is opened and closed again for each record, so no
                    // handle stays open between writes.
                    using (FileStream fs = new FileStream(LogPath, FileMode.OpenOrCreate))
                    {
                        fs.Position = fs.Length;
                        fs.Write(encryptionBytes, 0, encryptionBytes.Length);
                    }
                }
                catch (Exception ex)
                {

                }
            }
        }

        public static void Error(System.Exception ex)
        {
            LogHelper.Info(ex);
        }

        public static void DebugConsoleWriteLog(string msg, string param1 = null, string param2 = null, string param3 = null)
        {
        }

        public static void Close()
        {
            try
            {
                if (streamwriter != null)
                    streamwriter.Close();
            }
            catch
            {

            }
        }

        public static void InitLogWithName(string LogFileName)
        {
            InitLog(LogFileName);
        }

        private static int g_evritra_log_encryped = 1;

        /// <summary>
        /// Two candidate files share the base name: a plain .txt and an encoded .logdat.
        /// </summary>
        public static void InitLog(string LogFileName = "SmartAssist_Log")
        {
            try
            {
                string mypath = "%PROGRAMDATA%";
                string programdata = Environment.ExpandEnvironmentVariables(mypath) + "\\Evritra\\SmartEngine\\logs";
                string logFileName = Path.Combine(programdata, LogFileName + ".txt");
                string logEncrypFileName = Path.Combine(programdata, LogFileName + ".logdat");
                if (!Directory.Exists(programdata))
                {
                    Directory.CreateDirectory(programdata);
                }
                //get logencrypt config
                g_evritra_log_encryped = APIWraper.GetPrivateProfileInt("config", "g_evritra_log_encryped", g_evritra_log_encryped, "C:\\programdata\\evritra\\SmartEngine\\config\\config.ini");
                // The flag read from the INI keeps its current value of 1 when the setting is
                // absent. With 1, a leftover plain .txt log is removed and the .logdat path is
                // used; any other value switches LogPath to the .txt file.
                if (g_evritra_log_encryped == 1)
                {
                    if (File.Exists(logFileName))
                    {
                        File.Delete(logFileName);
                    }
                }
                else
                {
                    logEncrypFileName = logFileName;
                }
                // An existing log over 1 MiB at startup is deleted, so each run starts under the
                // cap.
                if (File.Exists(logEncrypFileName))
                {
                    FileInfo myfileinfo = new FileInfo(logEncrypFileName);
                    if (myfileinfo.Length > 1048576)
                    {
                        File.Delete(logEncrypFileName);
                    }
                }
                LogPath = logEncrypFileName;
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Returns plain UTF-8 when the flag is 0. Otherwise it returns a 4-byte length followed by
        /// every payload byte inverted: "A\r\n" becomes 03 00 00 00 BE F2 F5.
        /// </summary>
        public static byte[] GetEncryptionForUTF8(string log)
        {
            byte[] logBytes = Encoding.UTF8.GetBytes(log);
            if (g_evritra_log_encryped == 0) return logBytes;
            byte[] sizeLogBytes = new byte[4];
            int sizeLogBytesInt = logBytes.Length;
            // Little-endian: byte 0 holds the lowest 8 bits, so a length of 300 (0x12C) is written
            // as 2C 01 00 00.
            sizeLogBytes[3] = (byte)((sizeLogBytesInt >> 24) & 0xFF);
            sizeLogBytes[2] = (byte)((sizeLogBytesInt >> 16) & 0xFF);
            sizeLogBytes[1] = (byte)((sizeLogBytesInt >> 8) & 0xFF);
            sizeLogBytes[0] = (byte)(sizeLogBytesInt & 0xFF);
            byte[] sizeLogBytesEncr = new byte[4 + sizeLogBytesInt];
            //encryption
            for (int i = 0; i < logBytes.Length; i++)
            {
                // The bytes are inverted in place in the fresh array returned by GetBytes, so
                // inverting them again restores the text.
                logBytes[i] = (byte)(~logBytes[i]);
            }
            //size
            Buffer.BlockCopy(sizeLogBytes, 0, sizeLogBytesEncr, 0, 4);
            //log
            Buffer.BlockCopy(logBytes, 0, sizeLogBytesEncr, 4, sizeLogBytesInt);
            return sizeLogBytesEncr;
        }

        /// <summary>
        /// Takes no lock of its own; WriteLog calls it from inside writeLock.
        /// </summary>
        public static void LogCheckMaxSize()
        {
            if (File.Exists(LogPath))
            {
                FileInfo myfileinfo = new FileInfo(LogPath);
                if (myfileinfo.Length > 1048576) // 1M
                {
                    File.Delete(LogPath);
                }
            }
        }
    }
}

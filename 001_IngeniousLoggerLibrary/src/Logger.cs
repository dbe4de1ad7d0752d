/*
 * Appends timestamped, level-tagged lines to a text file, dropping any message below a
 * configurable minimum level. Logger holds the file path and the threshold. Each call opens the
 * file in append mode, writes, and closes it, so no handle is kept between calls. Message skips
 * the level check and writes raw text, adding a header only when the file does not exist yet.
 */
using System;
using System.IO;
using System.Web;
using System.Security.Permissions;

namespace Ingenious.LoggerLibrary
{
    public class LogLevelName
    {
        public const string DEBUG = "DEBUG";
        public const string INFO = "INFORMATION";
        public const string WARN = "WARNING";
        public const string ERROR = "ERROR";
    }

    public class Logger
    {
        private const string CONST_LOG_DEFAULT_FILENAME = "DefaultLogger.log";

        public string strLogFileName { get; set; }
        public LogLevel logLevel { get; set; }

        public Logger()
        {
            // The default file sits in the application base directory, and the ERROR threshold
            // means only ERROR writes reach the file until logLevel is lowered.
            this.strLogFileName = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + CONST_LOG_DEFAULT_FILENAME;
            this.logLevel = LogLevel.ERROR;
        }

        public void write(LogLevel enumLogLevel, string strPosition, string strMessage)
        {
            // Local time with a 24-hour clock, taken once so the line gets a single stamp.
            string strCurTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            switch (enumLogLevel)
            {
                case LogLevel.DEBUG:
                    // A message is written when its level's number is at least the threshold; with
                    // logLevel WARN (2), INFO (1) is dropped and ERROR (3) is written.
                    if (LogLevel.DEBUG >= this.logLevel)
                    {
                        using (StreamWriter sw = new StreamWriter(this.strLogFileName, true))
                        {
                            // Line format is "time : [DEBUG] [position] message"; StreamWriter in
                            // append mode creates the file if absent.
                            sw.WriteLine(strCurTime + " : [DEBUG] [" + strPosition + "] " + strMessage);
                        }
                    }
                    break;
                case LogLevel.INFO:
                    if (LogLevel.INFO >= this.logLevel)
                    {
                        using (StreamWriter sw = new StreamWriter(this.strLogFileName, true))
                        {
                            sw.WriteLine(strCurTime + " : [INFO] [" + strPosition + "] " + strMessage);
                        }
                    }
                    break;
                case LogLevel.WARN:
                    if (LogLevel.WARN >= this.logLevel)
                    {
                        using (StreamWriter sw = new StreamWriter(this.strLogFileName, true))
                        {
                            sw.WriteLine(strCurTime + " : [WARN] [" + strPosition + "] " + strMessage);
                        }
                    }
                    break;
                case LogLevel.ERROR:
                    if (LogLevel.ERROR >= this.logLevel)
                    {
                        using (StreamWriter sw = new StreamWriter(this.strLogFileName, true))
                        {
                            sw.WriteLine(strCurTime + " : [ERROR] [" + strPosition + "] " + strMessage);
                        }
                    }
                    break;
                // A cast value outside the four named levels writes nothing.
                default:
                    break;
            }
        }

        /// <summary>
        /// 直接出力メッセージ(初回出力ならヘッダメッセージを出力する)
        /// </summary>
        /// <param name="strHeader">出力ヘッダ</param>
        /// <param name="strMessage">出力メッセージ</param>
        public void Message(string strHeader, string strMessage)
        {
            bool blFirst = false;

            //ファイルチェック(新規ならblFirst=true)
            if (!File.Exists(this.strLogFileName))
            {
                blFirst = true;
            }

            using (StreamWriter sw = new StreamWriter(this.strLogFileName, true))
            {
                if (blFirst)
                {
                    sw.WriteLine(strHeader);
                }

                sw.WriteLine(strMessage);
            }
        }
    }

    /// <summary>
    /// The write filter compares these numbers, so their ascending order defines severity.
    /// </summary>
    public enum LogLevel
    {
        DEBUG = 0,
        INFO = 1,
        WARN = 2,
        ERROR = 3
    }
}

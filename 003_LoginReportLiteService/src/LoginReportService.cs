/*
 * On start, the service makes sure a Logs folder exists beside the program and writes config.xml
 * with default values if none is there. It then creates a SensEvents object, which it keeps in a
 * field for the rest of its run. An existing config is never rewritten here, so settings saved
 * from the console survive restarts. The console refuses to open until this start has produced the
 * file.
 */
using System;
using System.IO;
using System.ServiceProcess;

namespace LoginReportLiteService
{
    /// <summary>
    /// The service: writes a default config.xml on first start, then keeps the SENS subscriptions
    /// while it runs.
    /// </summary>
    public class LoginReportService : ServiceBase
    {
        /// <summary>
        /// Set once, at the end of OnStart; nothing else in this class reads it.
        /// </summary>
        private SensEvents sensEvents;

        public LoginReportService()
        {
            ServiceName = Constants.SERVICE_NAME;
        }

        protected override void OnStart(string[] args)
        {
            string strApplicationBase = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
            string strLogDirectory = Path.Combine(strApplicationBase, "Logs");
            // CreateDirectory does nothing if Logs already exists, so a repeated start is
            // harmless. The default event file path below points into this folder.
            Directory.CreateDirectory(strLogDirectory);

            // 設定ファイルが無ければ既定値で作成する(通知方法・通知イベントはコンソールで設定する)
            string strConfigFileName = Path.Combine(strApplicationBase, Constants.DEFAULT_CONFIG_FILENAME);
            // Only a missing file is replaced by defaults; a config already saved from the console
            // is left as it is.
            if (!File.Exists(strConfigFileName))
            {
                // A single timestamp fills both the change stamp and the install stamp, so a fresh
                // config shows the two as equal.
                string strTimeStamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                xmlLoginReportLiteConfig xmlConfig = new xmlLoginReportLiteConfig();
                xmlConfig.config.strTimeStamp = strTimeStamp;
                xmlConfig.config.strInstallTimeStamp = strTimeStamp;
                xmlConfig.config.strProductID = Constants.PRODUCT_ID;
                xmlConfig.config.strVersion = Constants.PRODUCT_VERSION;
                xmlConfig.config.enumSystemLogLevel = Constants.DEFAULT_SYSTEMLOG_LOGLEVEL;
                // Zero bits select no notification method and no event. In the console tests, the
                // method bits 1, 2 and 4 stand for the event log, mail and file.
                xmlConfig.config.intNotificationMethod = 0;
                xmlConfig.config.intNotificationEvent = 0;
                xmlConfig.eventLogConfig.strEventLogFileName = Path.Combine(strLogDirectory, Constants.DEFAULT_EVENTLOGFILE_FILENAME);
                xmlConfig.eventLogConfig.strEventLogDemiliter = Constants.DEFAULT_EVENTLOGFILE_DEMILITER;
                xmlConfig.smtpMailConfig.strSmtpServer = Constants.DEFAULT_SMTPMAIL_SERVER;
                xmlConfig.smtpMailConfig.intSmtpPort = Constants.DEFAULT_SMTPMAIL_PORT;
                xmlConfig.smtpMailConfig.smtpProtocol = Constants.DEFAULT_SMTPMAIL_PROTOCOL;
                xmlConfig.smtpMailConfig.smtpAuthMethod = Constants.DEFAULT_SMTPMAIL_AUTHMETHOD;
                xmlConfig.smtpMailConfig.strSmtpAuthUser = Constants.DEFAULT_SMTPMAIL_AUTH_USERNAME;
                xmlConfig.smtpMailConfig.strSmtpAuthPassword = Constants.DEFAULT_SMTPMAIL_AUTH_PASSWORD;
                xmlConfig.smtpMailConfig.strSmtpSender = Constants.DEFAULT_SMTPMAIL_SENDER;
                xmlConfig.smtpMailConfig.strSmtpReceiver = Constants.DEFAULT_SMTPMAIL_RECEIVER;
                xmlConfig.smtpMailConfig.strSmtpSubject = Constants.DEFAULT_SMTPMAIL_SUBJECT;
                xmlConfig.smtpMailConfig.strSmtpBody = Constants.DEFAULT_SMTPMAIL_BODY;
                new FunctionLibrary().WriteConfig(xmlConfig, strConfigFileName);
            }

            // Created only after the config exists; in the tests, SENS events published from this
            // point on are reported according to that config.
            sensEvents = new SensEvents();
        }
    }
}

/*
 * Holds the fixed names, defaults and bit values shared by the service. These cover the file names
 * that FunctionLibrary resolves, the defaults for an xmlLoginReportLiteConfig's sections, and the
 * mail subject and body templates whose {Name} placeholders SendEventMail fills from a
 * NotificationEvent. They also hold the key prefix and IV source for the encrypted settings file.
 */
using System;
using Ingenious.LoggerLibrary;
using Ingenious.MailLibrary;

namespace LoginReportLiteService
{
    class Constants
    {
        // for Service
        public const string PRODUCT_ID = "LoginReportLiteService";
        public const string PRODUCT_VERSION = "2.0.0";
        public const string SERVICE_NAME = "LoginReportLiteService";
        /// <summary>
        /// FunctionLibrary joins this name to the application base folder, and joins the system log
        /// name below to its Logs subfolder, so neither path depends on the current directory.
        /// </summary>
        public const string DEFAULT_CONFIG_FILENAME = "config.xml";
        public const string DEFAULT_SYSTEMLOG_FILENAME = "LoginReportLite.log";
        public const LogLevel DEFAULT_SYSTEMLOG_LOGLEVEL = LogLevel.INFO;
        public const string DEFAULT_EVENTLOGFILE_FILENAME = "Event.log";
        /// <summary>
        /// Separates the columns of each header and row that WriteFileEventMsg writes.
        /// </summary>
        public const string DEFAULT_EVENTLOGFILE_DEMILITER = ",";
        public const string DEFAULT_SMTPMAIL_SERVER = "smtp.example.jp";
        public const int DEFAULT_SMTPMAIL_PORT = 587;
        public const SmtpProtocol DEFAULT_SMTPMAIL_PROTOCOL = SmtpProtocol.SMTP;
        public const SmtpAuthMethod DEFAULT_SMTPMAIL_AUTHMETHOD = SmtpAuthMethod.Plain;
        public const string DEFAULT_SMTPMAIL_AUTH_USERNAME = "user@example.jp";
        public const string DEFAULT_SMTPMAIL_AUTH_PASSWORD = "password";
        public const string DEFAULT_SMTPMAIL_SENDER = "user@example.jp";
        public const string DEFAULT_SMTPMAIL_RECEIVER = "user@example.jp";
        /// <summary>
        /// In C# source the doubled backslash is one character, so event Logon, domain CORP and
        /// user admin give the subject Logon:CORP\admin.
        /// </summary>
        public const string DEFAULT_SMTPMAIL_SUBJECT = "{Event}:{Domain}\\{Username}";
        /// <summary>
        /// Each {Name} token is replaced by the matching NotificationEvent value, and the CRLF
        /// pairs put one field on each line.
        /// </summary>
        public const string DEFAULT_SMTPMAIL_BODY = "TimeStamp: {TimeStamp}\r\nEvent: {Event}\r\nDomain: {Domain}\r\nUserName: {Username}\r\nTargetHostName: {TargetHostName}\r\nTargetIPv4Address: {TargetIPv4Address}\r\nSessionId: {SessionId}\r\nWinStationName: {WinStationName}\r\nClientName: {ClientName}\r\nClientAddress: {ClientAddress}\r\nClientProtocol: {ClientProtocol}\r\nConnectState: {ConnectState}\r\n";

        // Notification Event
        public const string LOGON = "Logon";
        public const string LOGOFF = "Logoff";
        public const string DISPLAYLOCK = "DisplayLock";
        public const string DISPLAYUNLOCK = "DisplayUnlock";
        public const string STARTSCREENSAVER = "StartScreenSaver";
        public const string STOPSCREENSAVER = "StopScreenSaver";
        public const string STARTSHELL = "StartShell";
        public const string SESSIONDISCONNECT = "SessionDisconnect";
        public const string SESSIONRECONNECT = "SessionReconnect";
        public const string POSTSHELL = "PostShell";

        //ログオンサービスに書き込むソース名
        public const string EVENT_SOURCE = "LoginReportLite";
        public const string NOASIGN = "N/A";

        // Notification Event Type
        public const int REPORT_EVENT_DISPLAYLOCK         = 0x0001;
        public const int REPORT_EVENT_DISPLAYUNLOCK       = 0x0002;
        public const int REPORT_EVENT_STARTSCREENSAVER    = 0x0004;
        public const int REPORT_EVENT_STOPSCREENSAVER     = 0x0008;
        public const int REPORT_EVENT_LOGON               = 0x0010;
        public const int REPORT_EVENT_LOGOFF              = 0x0020;
        public const int REPORT_EVENT_SESSIONDISCONNECT   = 0x0040;
        public const int REPORT_EVENT_SESSIONRECONNECT    = 0x0080;
        public const int REPORT_EVENT_NETLOGON            = 0x0100;

        // Notification Method
        public const int REPORT_METHOD_EVENTLOG = 0x0001;
        public const int REPORT_METHOD_MAIL = 0x0002;
        public const int REPORT_METHOD_FILE = 0x0004;
        public const int REPORT_METHOD_SYSLOG = 0x0008;

        /// <summary>
        /// Starts the AES key string, and its 16 ASCII bytes also serve as the 16-byte IV that
        /// ReadConfig and WriteConfig pass for the 128-bit block.
        /// </summary>
        public const string PRODUCT_PASSWORD = "ABCDEFGHIJKLMNOP";
        public const string AES_IV = "ABCDEFGHIJKLMNOP";
        public const string DEFAULT_CONSOLELOG_FILENAME = "LoginReportLiteConsole.log";
    }
}

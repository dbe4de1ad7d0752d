/*
 * Defines the shape of the settings file once decrypted: a LoginReportLiteConfig root holding
 * Config, EventLogConfig and SmtpMailConfig sections that XmlSerializer maps to and from the
 * nested classes. FunctionLibrary reads the file through ReadConfig and writes it through
 * WriteConfig, and it reads the event file and SMTP settings on every event it reports.
 */
using System;
using System.Xml.Serialization;
using Ingenious.MailLibrary;
using Ingenious.LoggerLibrary;

namespace LoginReportLiteService
{
    /// <summary>
    /// Renames the root element, so the XML that ReadConfig decrypts must start with this name.
    /// </summary>
    [XmlRoot("LoginReportLiteConfig")]
    public class xmlLoginReportLiteConfig
    {
        public class Config
        {
            [XmlElement("TimeStamp")]
            public string strTimeStamp
            {
                get;
                set;
            }

            [XmlElement("InstallTimeStamp")]
            public string strInstallTimeStamp
            {
                get;
                set;
            }

            [XmlElement("ProductID")]
            public string strProductID
            {
                get;
                set;
            }

            [XmlElement("Version")]
            public string strVersion
            {
                get;
                set;
            }

            /// <summary>
            /// Passed to the SMTP client as its log level, and written in the XML as the enum
            /// member's name.
            /// </summary>
            [XmlElement("SystemLogLevel")]
            public LogLevel enumSystemLogLevel
            {
                get;
                set;
            }

            [XmlElement("NotificationMethod")]
            public int intNotificationMethod
            {
                get;
                set;
            }

            [XmlElement("NotificationEvent")]
            public int intNotificationEvent
            {
                get;
                set;
            }
        }

        public class EventLogConfig
        {
            [XmlElement("EventLogFileName")]
            public string strEventLogFileName
            {
                get;
                set;
            }

            /// <summary>
            /// Separates header and row columns in WriteFileEventMsg; an empty value runs the
            /// columns together.
            /// </summary>
            [XmlElement("EventLogDemiliter")]
            public string strEventLogDemiliter
            {
                get;
                set;
            }
        }

        public class SmtpMailConfig
        {
            [XmlElement("SmtpServer")]
            public string strSmtpServer
            {
                get;
                set;
            }

            /// <summary>
            /// XmlSerializer needs an integer here, so non-numeric text makes deserialization fail
            /// and ReadConfig returns null.
            /// </summary>
            [XmlElement("SmtpPort")]
            public int intSmtpPort
            {
                get;
                set;
            }

            [XmlElement("SmtpProtocol")]
            public SmtpProtocol smtpProtocol
            {
                get;
                set;
            }

            [XmlElement("SmtpAuthMethod")]
            public SmtpAuthMethod smtpAuthMethod
            {
                get;
                set;
            }

            [XmlElement("SmtpAuthUser")]
            public string strSmtpAuthUser
            {
                get;
                set;
            }

            [XmlElement("SmtpAuthPassword")]
            public string strSmtpAuthPassword
            {
                get;
                set;
            }

            [XmlElement("SmtpSender")]
            public string strSmtpSender
            {
                get;
                set;
            }

            [XmlElement("SmtpReceiver")]
            public string strSmtpReceiver
            {
                get;
                set;
            }

            /// <summary>
            /// Templates with {Name} tokens that SendEventMail fills; the default subject and body
            /// are kept in Constants.
            /// </summary>
            [XmlElement("SmtpSubject")]
            public string strSmtpSubject
            {
                get;
                set;
            }

            [XmlElement("SmtpBody")]
            public string strSmtpBody
            {
                get;
                set;
            }
        }

        [XmlElement("Config")]
        public Config config;

        [XmlElement("EventLogConfig")]
        public EventLogConfig eventLogConfig;

        [XmlElement("SmtpMailConfig")]
        public SmtpMailConfig smtpMailConfig;

        /// <summary>
        /// Because the three sections are created here, a new instance serializes all of them.
        /// XmlSerializer calls this constructor first, so a section whose element is absent from
        /// the file stays empty rather than null.
        /// </summary>
        public xmlLoginReportLiteConfig()
        {
            config = new Config();
            eventLogConfig = new EventLogConfig();
            smtpMailConfig = new SmtpMailConfig();
        }
    }
}

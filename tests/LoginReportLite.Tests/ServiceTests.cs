/*
 * The service's real OnStart runs once, from a static constructor that first removes config.xml
 * and Logs so the defaults are written fresh. All test classes share that state through the
 * Service helper. Each test rewrites config.xml with Configure, which also points Mono's EventLog
 * at a new folder and returns a new event file path. It then calls Sens.Publish, which invokes
 * subscribers before it returns. Finally it reads the event log entries, the CSV event file or the
 * mail captured by SmtpTestServer.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Ingenious.LoggerLibrary;
using Ingenious.MailLibrary;
using LoginReportLiteService;
using SensTypeLib;
using Xunit;

namespace LoginReportLite.Tests
{
    /// <summary>The service as mono-service starts it: OnStart in the test's folder, once for all tests.</summary>
    static class Service
    {
        /// <summary>
        /// ApplicationBase is the test output folder: the same base the service and the console use
        /// to find config.xml.
        /// </summary>
        public static readonly string BaseDir = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
        public static readonly string ConfigFile = Path.Combine(BaseDir, "config.xml");
        public static readonly xmlLoginReportLiteConfig DefaultConfig;
        /// <summary>
        /// Held in a static field so the started service and its SensEvents stay alive for every
        /// test.
        /// </summary>
        static readonly LoginReportService service = new LoginReportService();

        static Service()
        {
            // Deleting first makes OnStart write a fresh default config; File.Delete does not
            // throw when the file is missing.
            File.Delete(ConfigFile);
            if (Directory.Exists(Path.Combine(BaseDir, "Logs"))) Directory.Delete(Path.Combine(BaseDir, "Logs"), true);
            // OnStart is protected, so it is invoked through reflection with an empty argument
            // array.
            typeof(LoginReportService).GetMethod("OnStart", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service, new object[] { new string[0] });
            // A snapshot of the defaults, read before any test changes the file.
            DefaultConfig = new FunctionLibrary().ReadConfig<xmlLoginReportLiteConfig>(ConfigFile);
        }

        /// <summary>Sets the method and event bits and the mail server; returns a new event file and event log folder.</summary>
        public static string Configure(int method, int events, out string eventLog, int port = 0, SmtpProtocol protocol = SmtpProtocol.SMTP, string password = SmtpTestServer.Password)
        {
            // Every call picks a new GUID-named event file, so lines left by earlier tests never
            // appear.
            var config = Change(c =>
            {
                c.config.intNotificationMethod = method;
                c.config.intNotificationEvent = events;
                c.eventLogConfig.strEventLogFileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".log");
                c.eventLogConfig.strEventLogDemiliter = ",";
                c.smtpMailConfig.strSmtpServer = "localhost";
                c.smtpMailConfig.intSmtpPort = port;
                c.smtpMailConfig.smtpProtocol = protocol;
                c.smtpMailConfig.strSmtpAuthUser = SmtpTestServer.User;
                c.smtpMailConfig.strSmtpAuthPassword = password;
            });
            // With local:<folder>, Mono's EventLog writes each entry as a file under that folder;
            // a new folder for each call keeps the tests apart.
            eventLog = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + eventLog);
            return config.eventLogConfig.strEventLogFileName;
        }

        /// <summary>
        /// Reads, modifies and writes the file: fields the action leaves alone keep their current
        /// values, and the object returned is what was written.
        /// </summary>
        public static xmlLoginReportLiteConfig Change(Action<xmlLoginReportLiteConfig> change)
        {
            var fl = new FunctionLibrary();
            var config = fl.ReadConfig<xmlLoginReportLiteConfig>(ConfigFile);
            change(config);
            fl.WriteConfig(config, ConfigFile);
            return config;
        }

        /// <summary>The entries Mono wrote for EventLog.WriteEntry, oldest first.</summary>
        public static string[] EventLogEntries(string eventLog)
        {
            string dir = Path.Combine(eventLog, "Application");
            if (!Directory.Exists(dir)) return new string[0];
            // Entry files are named by number, so they are sorted numerically (2 before 10) rather
            // than by name.
            return Directory.GetFiles(dir).OrderBy(f => int.Parse(Path.GetFileNameWithoutExtension(f))).Select(File.ReadAllText).ToArray();
        }

        public static string[] Lines(string file)
        {
            // A missing file counts as no lines, which lets a test count lines before anything has
            // been written.
            return File.Exists(file) ? File.ReadAllLines(file) : new string[0];
        }
    }

    public class ServiceTests
    {
        /// <summary>
        /// One line per subscribed event, in the order of the event bits 1 to 128. The first four
        /// use ISensLogon; the last four carry session id 2 for ISensLogon2.
        /// </summary>
        static readonly string[] Events =
        {
            "DisplayLock CONTOSO\\alice", "DisplayUnlock CONTOSO\\alice", "StartScreenSaver CONTOSO\\alice", "StopScreenSaver CONTOSO\\alice",
            "Logon CONTOSO\\alice 2", "Logoff CONTOSO\\alice 2", "SessionDisconnect CONTOSO\\alice 2", "SessionReconnect CONTOSO\\alice 2"
        };

        [Fact]
        public void StartWritesTheDefaultConfigAndSubscribesEightEvents()
        {
            var config = Service.DefaultConfig;
            Assert.True(Directory.Exists(Path.Combine(Service.BaseDir, "Logs")));
            Assert.Equal("LoginReportLiteService", config.config.strProductID);
            Assert.Equal("2.0.0", config.config.strVersion);
            Assert.Equal(LogLevel.INFO, config.config.enumSystemLogLevel);
            Assert.Equal(0, config.config.intNotificationMethod);
            Assert.Equal(0, config.config.intNotificationEvent);
            Assert.Equal(Path.Combine(Service.BaseDir, "Logs", "Event.log"), config.eventLogConfig.strEventLogFileName);
            Assert.Equal(",", config.eventLogConfig.strEventLogDemiliter);
            Assert.Equal("smtp.example.jp", config.smtpMailConfig.strSmtpServer);
            Assert.Equal(SmtpAuthMethod.Plain, config.smtpMailConfig.smtpAuthMethod);
            Assert.Contains("UserName: {Username}\r\n", config.smtpMailConfig.strSmtpBody);

            string eventLog;
            // Method bits 1|4 select the event log and the file, and 255 turns on all eight event
            // bits.
            string file = Service.Configure(1 | 4, 255, out eventLog);
            foreach (string line in Events)
            {
                // Each of the eight events has exactly one enabled subscriber.
                Assert.Equal(1, Sens.Publish(line));
            }
            // StartShell and PostShell have no subscription, so neither reaches anyone.
            Assert.Equal(0, Sens.Publish("StartShell CONTOSO\\alice") + Sens.Publish("PostShell CONTOSO\\alice 2"));

            // Skip(1) drops the header row; the second column holds the upper-cased event name, in
            // publish order.
            Assert.Equal(Events.Select(e => e.Split(' ')[0].ToUpper()), Service.Lines(file).Skip(1).Select(l => l.Split(',')[1]));
            // The event id is the numeric SensLogonEventType.
            Assert.Equal(new[] { 2, 3, 4, 5, 0, 1, 6, 7 }, Service.EventLogEntries(eventLog).Select(e => int.Parse(e.Split('\n')[0].Substring(12))));
        }

        [Fact]
        public void LockIsReportedToTheEventLogTheFileAndByMail()
        {
            using (var server = new SmtpTestServer("starttls"))
            {
                string eventLog;
                // All three methods are on, using STARTTLS on the test server's port; event bit 1
                // is DisplayLock.
                string file = Service.Configure(1 | 2 | 4, 1, out eventLog, server.Port, SmtpProtocol.STARTTLS);
                Sens.Publish("DisplayLock CONTOSO\\alice");

                string entry = Assert.Single(Service.EventLogEntries(eventLog));
                // Instance id 2 is DisplayLock, matching the id list in the first test.
                Assert.StartsWith("InstanceID: 2\n", entry);
                Assert.Contains("Source: LoginReportLite\n", entry);
                Assert.Contains("Event: DISPLAYLOCK\r\nDomain: CONTOSO\r\nUsername: alice\r\n", entry);

                string[] lines = Service.Lines(file);
                Assert.Equal(2, lines.Length);
                Assert.Equal("TimeStamp,Event,Domain,Username,TargetHostName,TargetIPv4Address,SessionId,WinStationName,ClientName,ClientAddress,ClientProtocol,ConnectState", lines[0]);
                // An ISensLogon event carries no session id, so the session columns read N/A,
                // apart from ClientName, which reads Console.
                Assert.EndsWith(",DISPLAYLOCK,CONTOSO,alice," + System.Net.Dns.GetHostName() + "," + SessionInfo.getIPAddress() + ",N/A,N/A,Console,N/A,N/A,N/A", lines[1]);

                var mail = server.NextMessage();
                // The test server records that the client authenticated over the STARTTLS
                // connection.
                Assert.Equal(true, mail["authenticated"]);
                Assert.Equal("DISPLAYLOCK:CONTOSO\\alice", mail["subject"]);
                Assert.Contains("Event: DISPLAYLOCK\r\nDomain: CONTOSO\r\nUserName: alice\r\n", (string)mail["body"]);
                // The mail and the file share one timestamp, which is checked against the file
                // line's first column.
                Assert.StartsWith("TimeStamp: " + lines[1].Split(',')[0] + "\r\n", (string)mail["body"]);
            }
        }

        [Fact]
        public void LogonCarriesTheSessionFromTerminalServices()
        {
            string eventLog;
            // Only the file method is on, and only Logon events (bit 16).
            string file = Service.Configure(4, 16, out eventLog);
            Sens.Publish("Logon CONTOSO\\bob 2");
            Sens.Publish("Logon CONTOSO\\carol 1");

            string host = System.Net.Dns.GetHostName();
            string[] lines = Service.Lines(file);
            Assert.EndsWith(",LOGON,CONTOSO,bob," + host + "," + SessionInfo.getIPAddress() + ",2,RDP-Tcp#2," + host + ",127.0.0.1,RDP,WTSActive", lines[1]);
            // For session 1 the address is N/A, because either the query failed or the family was
            // not AF_INET; the protocol is index 0, Console.
            Assert.EndsWith(",LOGON,CONTOSO,carol," + host + "," + SessionInfo.getIPAddress() + ",1,Console," + host + ",N/A,Console,WTSActive", lines[2]);
        }

        [Fact]
        public void EventWithItsBitOffReportsNothing()
        {
            string eventLog;
            // Every event bit except 2, so DisplayUnlock is the one event switched off.
            string file = Service.Configure(1 | 4, 255 & ~2, out eventLog);
            Sens.Publish("DisplayUnlock CONTOSO\\alice");
            Assert.Empty(Service.EventLogEntries(eventLog));
            // The event file is not even created when the event's bit is off.
            Assert.False(File.Exists(file));
        }

        [Fact]
        public void RefusedMailIsLoggedAsFailed()
        {
            // The service's own log, kept in the Logs folder that OnStart created.
            string log = Path.Combine(Service.BaseDir, "Logs", "LoginReportLite.log");
            using (var server = new SmtpTestServer("smtp"))
            {
                string eventLog;
                // Mail only, with event bit 64 (SessionDisconnect) and a password the test server
                // rejects.
                Service.Configure(2, 64, out eventLog, server.Port, SmtpProtocol.SMTP, "wrong");
                // Lines already in the shared log are skipped, so only this test's entries are
                // checked.
                int before = Service.Lines(log).Length;
                Sens.Publish("SessionDisconnect CONTOSO\\alice 3");

                string[] added = Service.Lines(log).Skip(before).ToArray();
                // Both the SMTP reply logged by SendMail and the handler's own failure line must
                // appear.
                Assert.Contains(added, l => l.EndsWith("[ERROR] [SendMail] 535 5.7.8 Authentication credentials invalid"));
                Assert.Contains(added, l => l.EndsWith("[ERROR] [SessionDisconnect] Failed in the email transmission."));
            }
        }
    }
}

/*
 * Tests SmtpClient against a local Python SMTP test server. Each test starts a server in a given
 * mode and sends one message through the Send helper. It then checks what the server reports
 * receiving, the boolean result of the send, and the client's log file.
 */
using System.IO;
using Ingenious.LoggerLibrary;
using Ingenious.MailLibrary;
using Xunit;

namespace LoginReportLite.Tests
{
    public class SmtpClientTests
    {
        const string Subject = "ログオン通知";
        /// <summary>
        /// The leading dot and the line holding only a dot check that the body reaches the server
        /// unchanged, with only a CRLF appended, and does not end the DATA section early.
        /// </summary>
        const string Body = ".本文です。\r\n.\r\n二行目";

        /// <summary>
        /// Every send uses the same sender, subject and body, while protocol, auth method, password
        /// and recipients vary by test. Logging at DEBUG puts the SMTP commands into the log file.
        /// </summary>
        static bool Send(SmtpTestServer server, SmtpProtocol protocol, SmtpAuthMethod auth, string password, string to, string log)
        {
            var client = new SmtpClient
            {
                strSmtpServer = "localhost", intSmtpPort = server.Port, smtpProtocol = protocol,
                AuthMethod = auth, strAuthUserName = SmtpTestServer.User, strAuthPassword = password
            };
            client.SetLogFileName(log);
            client.SetLogLevel(LogLevel.DEBUG);
            var msg = new SmtpMailMessage { From = "sender@example.jp", To = to, Subject = Subject, Body = Body };
            return client.SendMail(msg);
        }

        [Fact]
        public void PlainSmtpDeliversToEveryRecipient()
        {
            string log = Path.GetTempFileName();
            using (var server = new SmtpTestServer("smtp"))
            {
                // Recipients separated by a semicolon or comma, plus a trailing comma, must yield
                // exactly two RCPT addresses and no empty one.
                Assert.True(Send(server, SmtpProtocol.SMTP, SmtpAuthMethod.None, "", "a@example.jp; b@example.jp,", log));
                var received = server.NextMessage();
                Assert.Equal("sender@example.jp", received["from"]);
                Assert.Equal(new object[] { "a@example.jp", "b@example.jp" }, received["to"]);
                Assert.Equal(false, received["authenticated"]);
                Assert.Equal(Subject, received["subject"]);
                Assert.Equal("iso-2022-jp", received["charset"]);
                Assert.Equal(Body + "\r\n", received["body"]);
            }
            // The log is read after the server is disposed, so the SMTP session is over.
            Assert.Contains("RCPT TO:<b@example.jp>", File.ReadAllText(log));
        }

        [Theory]
        [InlineData("starttls", SmtpProtocol.STARTTLS, SmtpAuthMethod.Plain)]
        [InlineData("smtps", SmtpProtocol.SMTPS, SmtpAuthMethod.None)]
        [InlineData("smtp", SmtpProtocol.SMTP, SmtpAuthMethod.Login)]
        [InlineData("smtps", SmtpProtocol.SMTPS, SmtpAuthMethod.CramMd5)]
        public void EachProtocolAndAuthMethodDelivers(string mode, SmtpProtocol protocol, SmtpAuthMethod auth)
        {
            using (var server = new SmtpTestServer(mode))
            {
                Assert.True(Send(server, protocol, auth, SmtpTestServer.Password, "a@example.jp", Path.GetTempFileName()));
                var received = server.NextMessage();
                Assert.Equal(new object[] { "a@example.jp" }, received["to"]);
                // The server marks a session authenticated only when a method other than None was
                // used. SMTPS with None still delivers.
                Assert.Equal(auth != SmtpAuthMethod.None, received["authenticated"]);
                Assert.Equal(Subject, received["subject"]);
            }
        }

        [Fact]
        public void RefusedLoginReturnsFalseAndLogsTheReply()
        {
            string log = Path.GetTempFileName();
            using (var server = new SmtpTestServer("smtp"))
            {
                Assert.False(Send(server, SmtpProtocol.SMTP, SmtpAuthMethod.Plain, "wrong", "a@example.jp", log));
            }
            // The server's 535 refusal text must appear in the log on an ERROR line tagged
            // SendMail.
            Assert.Contains("[ERROR] [SendMail] 535 5.7.8 Authentication credentials invalid", File.ReadAllText(log));
        }
    }
}

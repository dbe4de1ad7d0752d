/*
 * Sends one plain-text email through an SMTP server and reports success as a bool. SendMail opens
 * a TCP connection, adds TLS either at once (SMTPS) or after the STARTTLS command, then runs the
 * SMTP dialogue one command at a time. Each command helper goes through SendAndReceiveData, which
 * uses the plain reader/writer or the SslStream depending on _blnEnableSSL. It stores the reply in
 * _intReceivedCode and _strReceivedMessage, and the helper then checks that code. Any exception
 * ends the dialogue, is logged, closes the connection and makes SendMail return false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using Ingenious.MailLibrary.Properties;
using Ingenious.LoggerLibrary;

namespace Ingenious.MailLibrary
{
    /// <summary>
    /// Sends one message per SendMail call over a fresh TCP connection. Protocol errors become
    /// SmtpClientException, which SendMail, like a socket or IO error, turns into a false return
    /// after closing the connection.
    /// </summary>
    public class SmtpClient:IDisposable
    {
        /// <summary>
        /// Replaced by every Connect call and set to null by Dispose; SendAndReceiveData refuses to
        /// run while it is null.
        /// </summary>
        private TcpClient _tcpClient;
        /// <summary>
        /// Chooses the transport for every send and receive: false uses _sReader/_sWriter, true
        /// uses _sslStream. It must be true before StartTLS is called, because StartTLS throws
        /// otherwise.
        /// </summary>
        private bool _blnEnableSSL;
        /// <summary>
        /// Connect builds these three only for SMTP and STARTTLS; SMTPS talks through _sslStream
        /// alone.
        /// </summary>
        private NetworkStream _nStream;
        private StreamReader _sReader;
        private StreamWriter _sWriter;
        /// <summary>
        /// Created by StartTLS over the TCP client's stream with leaveInnerStreamOpen set to true.
        /// </summary>
        private SslStream _sslStream;
        /// <summary>
        /// Holds the latest reply: the code is its first three characters parsed as an int, and the
        /// message keeps every reply line with its CRLF.
        /// </summary>
        private int _intReceivedCode;
        private string _strReceivedMessage = string.Empty;

        /// <summary>
        /// The timeouts are in milliseconds, the unit NetworkStream and SslStream timeouts use; the
        /// constructor copies them into intReadTimeout and intWriteTimeout.
        /// </summary>
        private class Constants
        {
            // LOGS
            public const string DEFAULT_SYSTEMLOG_FILENAME = "SmtpClient.log";

            //TIME
            public const int DEFAULT_READ_TIMEOUT = 10 * 1000;  //10秒
            public const int DEFAULT_WRITE_TIMEOUT = 10 * 1000; //10秒
        }

        /// <summary>
        /// Usually carries the server's reply text as its message; SendMail catches it together
        /// with every other exception.
        /// </summary>
        public class SmtpClientException : Exception
        {
            public SmtpClientException() { }
            public SmtpClientException(string strMessage) : base(strMessage) { }
            public SmtpClientException(string strMessage, Exception inner) : base(strMessage, inner) { }
        }

        /// <summary>
        /// An empty value makes Connect throw before any socket is opened.
        /// </summary>
        public string strSmtpServer { get; set; }
        public int intSmtpPort { get; set; }
        /// <summary>
        /// SMTP never uses TLS, STARTTLS upgrades after the first EHLO, and SMTPS starts TLS before
        /// the banner.
        /// </summary>
        public SmtpProtocol smtpProtocol { get; set; }
        public string strAuthUserName { get; set; }
        public string strAuthPassword { get; set; }
        /// <summary>
        /// With None the AUTH step is skipped entirely.
        /// </summary>
        public SmtpAuthMethod AuthMethod { get; set; }
        public string strHeloName { get; set; }
        /// <summary>
        /// SendMail overwrites this with the message's encoding on every call, so setting it
        /// directly has no lasting effect.
        /// </summary>
        public Encoding encoding { get; set; }
        /// <summary>
        /// Milliseconds; applied to the NetworkStream in Connect and to the SslStream in StartTLS.
        /// </summary>
        public int intReadTimeout { get; set; }
        public int intWriteTimeout { get; set; }
        private Logger logger;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SmtpClient()
        {
            strSmtpServer     = string.Empty;
            // The default port goes with the default SMTP protocol; switching to SMTPS usually
            // needs a different port as well.
            intSmtpPort       = 587;
            smtpProtocol      = SmtpProtocol.SMTP;
            intReadTimeout    = Constants.DEFAULT_READ_TIMEOUT;
            intWriteTimeout   = Constants.DEFAULT_WRITE_TIMEOUT;
            AuthMethod        = SmtpAuthMethod.None;
            strAuthUserName   = string.Empty;
            strAuthPassword   = string.Empty;
            // The local machine's DNS host name, sent as the EHLO argument.
            strHeloName       = System.Net.Dns.GetHostName();
            // ログ出力
            logger = new Logger();
            // ApplicationBase normally ends with a directory separator, so the file name is
            // appended directly and the log lands in the application folder.
            logger.strLogFileName = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + Constants.DEFAULT_SYSTEMLOG_FILENAME;
            // Only ERROR entries are written by default; the DEBUG traces of every command and
            // reply appear only after SetLogLevel(LogLevel.DEBUG).
            logger.logLevel = LogLevel.ERROR;
        }

        /// <summary>ログレベル設定</summary>
        public void SetLogLevel(LogLevel logLevel) { logger.logLevel = logLevel; }

        /// <summary>ログファイル名設定</summary>
        public void SetLogFileName(string strLogFileName) { logger.strLogFileName = strLogFileName; }
        /// <summary>
        /// Builds the short method name used as the log header. MethodBase.ToString gives "Boolean
        /// SendMail(Ingenious.MailLibrary.SmtpMailMessage)"; the space is at index 7 and "(" at 16,
        /// so the substring starts at 8 with length 8 and yields "SendMail". If there is no space,
        /// or it is at index 0, the full string is returned.
        /// </summary>
        public string GetCurrentFunctionInfo(System.Reflection.MethodBase mbCurrentMethod)
        {
            string strLogHeader = mbCurrentMethod.ToString();
            if (strLogHeader.IndexOf(" ") > 0)
            {
                strLogHeader = strLogHeader.Substring(
                            (strLogHeader.IndexOf(" ") + 1),
                            (strLogHeader.IndexOf("(") - (strLogHeader.IndexOf(" ") + 1))
                    );
            }

            return strLogHeader;

        }

        /// <summary>
        ///Emailを送ります
        /// </summary>
        /// <param name="smtpMailMsg">送信内容を入れるSmtpMailMessageのインスタンス</param>
        /// <returns>成功はtrue（送信成功なのかメールの送信受付が成功しただけかは不明），失敗はfalse</returns>
        public bool SendMail(SmtpMailMessage smtpMailMsg)
        {
                // This must be set before Connect, because the StreamReader and StreamWriter are
                // built with it. It also governs SSL writes, the Subject encoding and the AUTH
                // encoding.
                encoding = smtpMailMsg.encoding;

            try
            {
                // Both protocols start in plain text; STARTTLS switches to TLS later in the
                // dialogue.
                if ((smtpProtocol == SmtpProtocol.SMTP) || (smtpProtocol == SmtpProtocol.STARTTLS))
                {
                    logger.write(LogLevel.DEBUG, GetCurrentFunctionInfo(System.Reflection.MethodBase.GetCurrentMethod()), "Protocol is a SMTP or STARTTLS.");

                    _blnEnableSSL = false;
                    Connect();
                }
                else if (smtpProtocol == SmtpProtocol.SMTPS)
                {
                    logger.write(LogLevel.DEBUG, GetCurrentFunctionInfo(System.Reflection.MethodBase.GetCurrentMethod()), "Protocol is a SMTPS.");

                    // The flag must be set before StartTLS, which throws when it is false. TLS is
                    // negotiated before the server's banner is read.
                    _blnEnableSSL = true;
                    Connect();
                    StartTLS(_tcpClient, strHeloName, strSmtpServer);
                }

                // Order follows the protocol: banner, EHLO, optional STARTTLS and a new EHLO,
                // optional AUTH, MAIL FROM, one RCPT TO per recipient, DATA, QUIT.
                ReceiveBannerMessage();
                SendHeloCommand(strHeloName);

                if (smtpProtocol == SmtpProtocol.STARTTLS)
                {
                    // The server must answer 220 before the TLS handshake starts on the same
                    // socket; the flag switches later reads and writes to _sslStream.
                    SendMailStartTlsCommand();
                    _blnEnableSSL = true;
                    StartTLS(_tcpClient, strHeloName, strSmtpServer);
                    // After the handshake the server forgets the first EHLO (RFC 3207).
                    SendHeloCommand(strHeloName);
                }

                if (AuthMethod != SmtpAuthMethod.None)
                {
                    // Runs after the final EHLO, so on STARTTLS the credentials only travel over
                    // TLS.
                    Authenticate();
                }

                SendMailFromCommand(smtpMailMsg.From);

                // Recipients may be separated by ';' or ','. Empty pieces are dropped, so
                // "a@x;;b@y," yields two RCPT TO commands. Surrounding spaces are trimmed, so
                // "a@x; b@y" names b@y.
                var arr = smtpMailMsg.To.Split(new string[] { ";", "," }, StringSplitOptions.RemoveEmptyEntries);
                // One RCPT TO per piece; any reply other than 250 or 251 throws, so a single
                // rejected recipient aborts the whole send.
                foreach (var address in arr)
                {
                    SendRcptToCommand(address.Trim());
                }

                SendDataCommand(smtpMailMsg);
                // Success requires QUIT's 221 as well, so a server that accepted the data but
                // fails QUIT still makes SendMail return false.
                SendQuitCommand();
            }
            catch (Exception sce)
            {
                // Catches socket, IO, parsing and protocol exceptions alike; only the message text
                // is logged.
                logger.write(LogLevel.ERROR, GetCurrentFunctionInfo(System.Reflection.MethodBase.GetCurrentMethod()), sce.Message);

                // Dispose sets _tcpClient to null, and the next SendMail opens a fresh connection.
                Close();

                return false;
            }
            // The success path leaves the socket open; the next Connect or Dispose closes it.
            return true;
        }
        //SMTPサーバに接続
        void Connect()
        {
            // The exception message is just the text "SmtpServer".
            if (string.IsNullOrEmpty(strSmtpServer))
            {
                throw new SmtpClientException("SmtpServer");
            }

            // A connection left open by an earlier successful send is closed before the new one is
            // opened.
            if (_tcpClient != null)
            {
                _tcpClient.Close();
            }

            _tcpClient = new TcpClient();
            // This connect is blocking, and the read/write timeouts apply only to the stream
            // afterwards.
            _tcpClient.Connect(strSmtpServer, intSmtpPort);

            // For SMTPS the reader and writer are not built here, because every exchange goes
            // through _sslStream.
            if ((smtpProtocol == SmtpProtocol.SMTP) || (smtpProtocol == SmtpProtocol.STARTTLS))
            {
                _nStream = _tcpClient.GetStream();
                _nStream.ReadTimeout = intReadTimeout;
                _nStream.WriteTimeout = intWriteTimeout;

                _sReader = new StreamReader(_nStream, encoding);
                _sWriter = new StreamWriter(_nStream, encoding);
            }
        }

        //STARTTLSを使用して通信を開始
        void StartTLS(TcpClient tcpClient, string strMachineName, string strServerName)
        {
            // Callers set _blnEnableSSL first; this guard enforces that order.
            if (_blnEnableSSL != true)
            {
                logger.write(LogLevel.ERROR, GetCurrentFunctionInfo(System.Reflection.MethodBase.GetCurrentMethod()), Ingenious.MailLibrary.Properties.Resources.ERROR_DISABLE_SSL);
                throw new SmtpClientException(Ingenious.MailLibrary.Properties.Resources.ERROR_DISABLE_SSL);
            }

            if (tcpClient == null)
            {
                logger.write(LogLevel.ERROR, GetCurrentFunctionInfo(System.Reflection.MethodBase.GetCurrentMethod()), Ingenious.MailLibrary.Properties.Resources.ERROR_NOT_CONNECT_SERVER);
                throw new SmtpClientException(Ingenious.MailLibrary.Properties.Resources.ERROR_NOT_CONNECT_SERVER);
            }

            try
            {
                // ValidateServerCertificate decides whether the server's certificate is accepted
                // during AuthenticateAsClient.
                _sslStream = new SslStream(_tcpClient.GetStream(), true, new RemoteCertificateValidationCallback(ValidateServerCertificate), null);
            }
            catch (Exception e)
            {
                logger.write(LogLevel.ERROR, GetCurrentFunctionInfo(System.Reflection.MethodBase.GetCurrentMethod()), e.Message);
                throw new SmtpClientException(Ingenious.MailLibrary.Properties.Resources.ERROR_SSL_CREATE_STREAM);
            }

            _sslStream.ReadTimeout = intReadTimeout;
            _sslStream.WriteTimeout = intWriteTimeout;

            try
            {
                // strServerName is strSmtpServer, so the certificate must name the host exactly as
                // it was configured. A rejected certificate surfaces here as
                // AuthenticationException.
                _sslStream.AuthenticateAsClient(strServerName);
            }
            catch (AuthenticationException e)
            {
                logger.write(LogLevel.ERROR, GetCurrentFunctionInfo(System.Reflection.MethodBase.GetCurrentMethod()), e.Message);
                logger.write(LogLevel.ERROR, GetCurrentFunctionInfo(System.Reflection.MethodBase.GetCurrentMethod()), Ingenious.MailLibrary.Properties.Resources.ERROR_SSL_AUTHENTICATION);
                // Only handshake failures close the socket here; an IOException passes through
                // unwrapped to SendMail's catch.
                _tcpClient.Close();

                throw new SmtpClientException(Ingenious.MailLibrary.Properties.Resources.ERROR_SSL_AUTHENTICATION);
            }
        }

        //サーバ証明書の検証
        bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // Only a certificate with no policy errors is accepted; any error makes the handshake
            // fail.
            if (sslPolicyErrors == SslPolicyErrors.None)
            {
                return true;
            }

            switch (sslPolicyErrors)
            {
                case SslPolicyErrors.None:
                    return true;
                case SslPolicyErrors.RemoteCertificateChainErrors:
                    logger.write(LogLevel.ERROR, GetCurrentFunctionInfo(System.Reflection.MethodBase.GetCurrentMethod()), "RemoteCertificateChainErrors");
                    return false;
                case SslPolicyErrors.RemoteCertificateNameMismatch:
                    logger.write(LogLevel.ERROR, GetCurrentFunctionInfo(System.Reflection.MethodBase.GetCurrentMethod()), "RemoteCertificateNameMismatch");
                    return false;
                case SslPolicyErrors.RemoteCertificateNotAvailable:
                    logger.write(LogLevel.ERROR, GetCurrentFunctionInfo(System.Reflection.MethodBase.GetCurrentMethod()), "RemoteCertificateNotAvailable");
                    return false;
                // Combined flags, such as a chain error together with a name mismatch, match no
                // single case and are rejected here without a log entry.
                default:
                    return false;
            }
        }

        //送受信
        void SendAndReceiveData(string strMessageData, bool blnHideLog = false)
        {
            // Fails once Dispose has run, or before any Connect.
            if (_tcpClient == null)
            {
                logger.write(LogLevel.ERROR, GetCurrentFunctionInfo(System.Reflection.MethodBase.GetCurrentMethod()), Ingenious.MailLibrary.Properties.Resources.ERROR_NULL_OBJECT_TCPCLIENT);
                throw new SmtpClientException(Ingenious.MailLibrary.Properties.Resources.ERROR_NULL_OBJECT_TCPCLIENT);
            }

            // Each call sends exactly one command and then reads exactly one complete reply on the
            // same transport.
            if (_blnEnableSSL != true)
            {
                SendData(_sWriter, strMessageData, blnHideLog);
            }
            else
            {
                SslSendData(_sslStream, strMessageData, blnHideLog);
            }

            if (_blnEnableSSL != true)
            {
                ReceiveData(_sReader);
            }
            else
            {
                SslReceiveData(_sslStream);
            }
        }

        //データを受信する
        void ReceiveData(StreamReader sReader)
        {
            // Reads lines while each one matches "^\d+-", the continuation form. "250-SIZE" keeps
            // the loop going and "250 OK" ends it. A null or empty line stops reading early.
            StringBuilder sbBuilder = new StringBuilder();
            string strResponseLine;

            do
            {
                strResponseLine = sReader.ReadLine();
                if (string.IsNullOrEmpty(strResponseLine) == true)
                {
                    break;
                }

                sbBuilder.Append(strResponseLine);
                sbBuilder.Append("\r\n");
            } while (Regex.IsMatch(strResponseLine, @"^\d+-"));

            _strReceivedMessage = sbBuilder.ToString();
            // If nothing was read, the message is empty and Substring throws; SendMail catches
            // that as a failure.
            _intReceivedCode = int.Parse(_strReceivedMessage.Substring(0, 3));

            // The trailing CRLF is dropped only for the log entry; _strReceivedMessage keeps it.
            if (_strReceivedMessage.Substring(_strReceivedMessage.Length - 2).Equals("\r\n"))
            {
                logger.write(LogLevel.DEBUG, GetCurrentFunctionInfo(System.Reflection.MethodBase.GetCurrentMethod()), _strReceivedMessage.Remove(_strReceivedMessage.Length - 2));
            }
            else
            {
                logger.write(LogLevel.DEBUG, GetCurrentFunctionInfo(System.Reflection.MethodBase.GetCurrentMethod()), _strReceivedMessage);
            }
        }

        void SslReceiveData(SslStream sslStream)
        {
            byte[] bytData = new byte[2048];
            StringBuilder sbBuilder = new StringBuilder();
            int intBytes = -1;

            string[] lines = null;
            // Reads whole chunks until the text ends in CRLF and its last complete line no longer
            // starts with "digits-", as ReceiveData does. A chunk may end after a "250-..."
            // continuation line, so the reply goes on in the next chunk. End of stream also stops it.
            do
            {
                // Blocks until data arrives or the read timeout expires; a return of 0 means the
                // stream has ended.
                intBytes = sslStream.Read(bytData, 0, bytData.Length);
                // Replies are decoded as UTF-8 whatever the message encoding is.
                Decoder decoder = Encoding.UTF8.GetDecoder();
                char[] chData = new char[decoder.GetCharCount(bytData, 0, intBytes)];
                decoder.GetChars(bytData, 0, intBytes, chData, 0);
                sbBuilder.Append(chData);
                lines = sbBuilder.ToString().Split(new string[] { "\r\n" }, StringSplitOptions.None);
            } while (intBytes > 0 && (lines[lines.Length - 1].Length > 0 || Regex.IsMatch(lines[lines.Length - 2], @"^\d+-")));

            _strReceivedMessage = sbBuilder.ToString();
            // An empty reply makes Substring throw, which SendMail reports as a failure.
            _intReceivedCode = int.Parse(_strReceivedMessage.Substring(0, 3));

            if (_strReceivedMessage.Substring(_strReceivedMessage.Length - 2).Equals("\r\n"))
            {
                logger.write(LogLevel.DEBUG, GetCurrentFunctionInfo(System.Reflection.MethodBase.GetCurrentMethod()), _strReceivedMessage.Remove(_strReceivedMessage.Length - 2));
            }
            else
            {
                logger.write(LogLevel.DEBUG, GetCurrentFunctionInfo(System.Reflection.MethodBase.GetCurrentMethod()), _strReceivedMessage);
            }
        }

        void SendData(StreamWriter sWriter, string strSendMessageData, bool blnHideLog = false)
        {
            sWriter.Write(strSendMessageData);
            // The flush pushes the command onto the socket before the caller blocks waiting for
            // the reply.
            sWriter.Flush();

            // blnHideLog is set for the credential lines, so only asterisks reach the log.
            if (blnHideLog)
            {
                logger.write(LogLevel.DEBUG, GetCurrentFunctionInfo(System.Reflection.MethodBase.GetCurrentMethod()), "********");
            }
            else if (strSendMessageData.Substring(strSendMessageData.Length - 2).Equals("\r\n"))
            {
                logger.write(LogLevel.DEBUG, GetCurrentFunctionInfo(System.Reflection.MethodBase.GetCurrentMethod()), strSendMessageData.Remove(strSendMessageData.Length - 2));
            }
            else
            {
                logger.write(LogLevel.DEBUG, GetCurrentFunctionInfo(System.Reflection.MethodBase.GetCurrentMethod()), strSendMessageData);
            }
        }

        void SslSendData(SslStream sslStream, string strSendMessageData, bool blnHideLog = false)
        {
            // Commands are encoded with the message encoding, while replies are decoded as UTF-8.
            byte[] encoded_message = encoding.GetBytes(strSendMessageData);
            sslStream.Write(encoded_message);
            // Flushes before reading for the same reason as SendData.
            sslStream.Flush();

            if (blnHideLog)
            {
                logger.write(LogLevel.DEBUG, GetCurrentFunctionInfo(System.Reflection.MethodBase.GetCurrentMethod()), "********");
            }
            else if (strSendMessageData.Substring(strSendMessageData.Length - 2).Equals("\r\n"))
            {
                logger.write(LogLevel.DEBUG, GetCurrentFunctionInfo(System.Reflection.MethodBase.GetCurrentMethod()), strSendMessageData.Remove(strSendMessageData.Length - 2));
            }
            else
            {
                logger.write(LogLevel.DEBUG, GetCurrentFunctionInfo(System.Reflection.MethodBase.GetCurrentMethod()), strSendMessageData);
            }
        }

        //バナーメッセージの受信
        void ReceiveBannerMessage()
        {
            // The banner is read without sending anything; the server greets first.
            if (_blnEnableSSL != true)
            {
                ReceiveData(_sReader);
            }
            else
            {
                SslReceiveData(_sslStream);
            }

            // 220 is the service-ready greeting; anything else aborts the send.
            if (_intReceivedCode != 220)
            {
                throw new SmtpClientException(_strReceivedMessage);
            }
        }

        //EHLOコマンドを送って続いて受信
        void SendHeloCommand(string strDomainName)
        {
            // The EHLO reply is usually multi-line; the whole block is read before the code is
            // checked.
            SendAndReceiveData("EHLO " + strDomainName + "\r\n");
            if (_intReceivedCode != 250)
            {
                throw new SmtpClientException(_strReceivedMessage);
            }
        }

        //STARTTLSコマンドを送信して続いて受信
        void SendMailStartTlsCommand()
        {
            SendAndReceiveData("STARTTLS\r\n");
            // 220 means the server is ready for the TLS handshake.
            if (_intReceivedCode != 220)
            {
                throw new SmtpClientException(_strReceivedMessage);
            }
        }

        //送信元アドレスを送信して続いて受信
        void SendMailFromCommand(string strFromAddress)
        {
            // Line breaks are removed so a stray CR or LF in the address cannot end the command
            // line early and start another command.
            SendAndReceiveData("MAIL FROM:<" + RemoveLineBreaks(strFromAddress) + ">\r\n");
            if (_intReceivedCode != 250)
            {
                throw new SmtpClientException(_strReceivedMessage);
            }
        }

        //宛先アドレスを送信して続いて受信
        void SendRcptToCommand(string toAddress)
        {
            SendAndReceiveData("RCPT TO:<" + RemoveLineBreaks(toAddress) + ">\r\n");
            // Accepts only 250 and 251 (user not local, will forward); any other code aborts the
            // send.
            if (_intReceivedCode > 251 || 250 > _intReceivedCode)
            {
                throw new SmtpClientException(_strReceivedMessage);
            }
        }

        //改行を取り除く
        static string RemoveLineBreaks(string strValue)
        {
            // A null value passes through unchanged; "a\r\nb" becomes "ab".
            return strValue == null ? strValue : strValue.Replace("\r", string.Empty).Replace("\n", string.Empty);
        }

        //Data部分の送信
        void SendDataCommand(SmtpMailMessage mail)
        {
            SendAndReceiveData("DATA\r\n");
            // 354 is the server's go-ahead to send the message text.
            if (_intReceivedCode != 354)
            {
                throw new SmtpClientException(_strReceivedMessage);
            }

            string strSendData = CreateSendStringDataFromMessage(mail);

            // The message already ends with the lone-dot line, so the reply read next is the
            // server's verdict on the whole message.
            SendAndReceiveData(strSendData);
            if (_intReceivedCode != 250)
            {
                throw new SmtpClientException(_strReceivedMessage);
            }
        }

        //送信データの生成
        string CreateSendStringDataFromMessage(SmtpMailMessage mail)
        {
            StringBuilder builder = new StringBuilder();
            // Both headers go out with line breaks removed; To keeps the ';' or ',' separators
            // exactly as the caller typed them.
            builder.Append("From: ").Append(RemoveLineBreaks(mail.From)).Append("\r\n");
            builder.Append("To: ").Append(RemoveLineBreaks(mail.To)).Append("\r\n");
            //件名をBase64形式に変換
            builder.Append("Subject: =?" + encoding.BodyName + "?B?").Append(Convert.ToBase64String(encoding.GetBytes(mail.Subject))).Append("?=").Append("\r\n");
            builder.Append("MIME-Version: 1.0\r\n");
            // The body is written as given through the chosen encoding; nothing here converts it
            // to 7-bit.
            builder.Append("Content-Transfer-Encoding: 7bit\r\n");
            builder.Append("Content-Type: text/plain; charset=" + encoding.BodyName + "\r\n");
            builder.Append("\r\n");                                                 //空行必要！！！

            // Every line that starts with "." gets a second dot, the first line included, so the
            // server neither strips the dot nor reads a lone "." as the end of DATA.
            builder.Append((mail.Body.StartsWith(".") ? "." : "") + mail.Body.Replace("\r\n.", "\r\n.."));   //本文（本文中に . のみとなる行が存在する場合、そのドットを2重化することでSMTPサーバへDATA終了の通知と誤認させない）
            // Body "Hi" ends as "Hi\r\n.\r\n". Body "Hi\r\n" ends as "Hi\r\n\r\n.\r\n", which adds
            // one blank line before the terminator.
            builder.Append("\r\n.\r\n");                                            //改行＋ドット＋改行でDATA終了通知

            return builder.ToString();
        }

        //QUITを送って終了
        void SendQuitCommand()
        {
            SendAndReceiveData("QUIT\r\n");
            // 221 is the closing reply; the socket itself is only closed by a later Connect or
            // Dispose.
            if (_intReceivedCode != 221)
            {
                throw new SmtpClientException(_strReceivedMessage);
            }
        }

        //指定した認証方式で認証を行う
        void Authenticate()
        {
            // Any value without a case, None included, sends nothing.
            switch (AuthMethod)
            {
                case SmtpAuthMethod.Plain:
                    AuthenticateWithAuthPlain();
                    break;

                case SmtpAuthMethod.Login:
                    AuthenticateWithAuthLogin();
                    break;

                case SmtpAuthMethod.CramMd5:
                    AuthenticateWithCramMd5();
                    break;
            }
        }

        //【AUTH PLAIN】での認証
        void AuthenticateWithAuthPlain()
        {
            // Sent without an initial response, so the server has to prompt with 334 first.
            SendAndReceiveData("AUTH PLAIN\r\n");

            if (_intReceivedCode == 334)
            {
                // The user name serves as both the authorization and the authentication identity:
                // "u" and "p" give "u\0u\0p" before Base64.
                string strPlainString = strAuthUserName + '\0' + strAuthUserName + '\0' + strAuthPassword;
                SendAndReceiveData(Convert.ToBase64String(encoding.GetBytes(strPlainString)) + "\r\n", true);

                if (_intReceivedCode != 235)
                {
                    throw new SmtpClientException(_strReceivedMessage);
                }
            }
            else if (_intReceivedCode == 502)
            {

            }
            else
            {
                throw new SmtpClientException(_strReceivedMessage);
            }
        }

        //【AUTH LOGIN】での認証
        void AuthenticateWithAuthLogin()
        {
            SendAndReceiveData("AUTH LOGIN\r\n");

            if (_intReceivedCode == 334)
            {
                // The server prompts for the user name and then for the password, and each answer
                // is Base64 on its own line. The second 334 must arrive before the password is
                // sent.
                SendAndReceiveData(Convert.ToBase64String(encoding.GetBytes(strAuthUserName)) + "\r\n", true);
                if (_intReceivedCode != 334)
                {
                    throw new SmtpClientException(_strReceivedMessage);
                }

                SendAndReceiveData(Convert.ToBase64String(encoding.GetBytes(strAuthPassword)) + "\r\n", true);
                if (_intReceivedCode != 235)
                {
                    throw new SmtpClientException(_strReceivedMessage);
                }
            }
            else if (_intReceivedCode == 502)
            {

            }
            else
            {
                throw new SmtpClientException(_strReceivedMessage);
            }
        }

        //【AUTH CRAM-MD5】での認証
        void AuthenticateWithCramMd5()
        {
            SendAndReceiveData("AUTH CRAM-MD5\r\n");

            if (_intReceivedCode == 334)
            {
                // Substring(4) drops "334 " and leaves the Base64 challenge with its trailing
                // CRLF, which FromBase64String skips as white space.
                SendAndReceiveData(CreateCramMd5ResponseString(_strReceivedMessage.Substring(4), strAuthUserName, strAuthPassword) + "\r\n", true);

                if (_intReceivedCode != 235)
                {
                    throw new SmtpClientException(_strReceivedMessage);
                }
            }
            else if (_intReceivedCode == 502)
            {

            }
            else
            {
                throw new SmtpClientException(_strReceivedMessage);
            }
        }

        /// <summary>
        /// Computes HMAC-MD5 over the decoded challenge, keyed with the UTF-8 password. The hash
        /// becomes lowercase hex, is joined as "user hex" and is Base64-encoded for the wire.
        /// </summary>
        static string CreateCramMd5ResponseString(string strChallenge, string strUserName, string strPassword)
        {
            string strCramMd5Response;

            byte[] bytChallenge = Convert.FromBase64String(strChallenge);
            HMAC md5 = new HMACMD5(Encoding.UTF8.GetBytes(strPassword));
            byte[] bytHash = md5.ComputeHash(bytChallenge);
            // Clear releases the HMAC's key material once the hash is computed.
            md5.Clear();

            // BitConverter gives "AB-CD-..."; removing the dashes and lowering the case turns the
            // 16-byte MD5 hash into 32 lowercase hex characters.
            strCramMd5Response = BitConverter.ToString(bytHash).Replace("-", string.Empty).ToLower();
            strCramMd5Response = strUserName + " " + strCramMd5Response;

            return Convert.ToBase64String(Encoding.UTF8.GetBytes(strCramMd5Response));
        }

        public void Close()
        {
            Dispose();
        }

        /// <summary>
        /// Closes the reader, the writer, the network stream and the TCP client in that order. Only
        /// _tcpClient is set to null, which is the field the guards test.
        /// </summary>
        public void Dispose()
        {
            if (_sReader != null)
            {
                _sReader.Close();
            }

            if (_sWriter != null)
            {
                _sWriter.Close();
            }

            if (_nStream != null)
            {
                _nStream.Close();
            }

            if (_tcpClient != null)
            {
                _tcpClient.Close();
            }

            _tcpClient = null;
        }
    }
}

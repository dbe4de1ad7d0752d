/*
 * Reads and writes the service's settings file as AES-encrypted Base64 text, and delivers one
 * session event to a delimited log file or by SMTP mail. ReadConfig and WriteConfig pair
 * XmlSerializer with the two AES helpers. Both use one key built from a fixed prefix plus the
 * Windows OS serial number that GetProductID reads over WMI, which ties the file to the serial the
 * machine reports. WriteFileEventMsg and SendEventMail each reread and decrypt the settings file
 * on every call before formatting the event. Errors go to a shared Logger whose path is fixed in
 * the constructor and whose level starts at ERROR until SetLogLevel changes it.
 */
using System;
using System.Linq;
using System.Text;
using System.Reflection;
using Ingenious.LoggerLibrary;
using Ingenious.MailLibrary;
using System.IO;
using System.Xml.Serialization;
using System.Management;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Xml;

namespace LoginReportLiteService
{
    class FunctionLibrary
    {
        /// <summary>
        /// Absolute path of the encrypted settings file, which WriteFileEventMsg and SendEventMail
        /// reread on every call.
        /// </summary>
        private string m_strConfigFileName = String.Empty;
        /// <summary>
        /// Absolute path of this class's own log; SendEventMail also hands it to the SMTP client.
        /// </summary>
        private string m_strSystemLogFileName = String.Empty;
        Logger logger;
        public FunctionLibrary()
        {
            string strBasePath = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
            m_strConfigFileName = Path.Combine(strBasePath, Constants.DEFAULT_CONFIG_FILENAME);
            m_strSystemLogFileName = Path.Combine(strBasePath, "Logs\\" + Constants.DEFAULT_SYSTEMLOG_FILENAME);

            logger = new Logger();
            logger.strLogFileName = m_strSystemLogFileName;
            // The shared logger starts at ERROR, and SetLogLevel changes it afterwards.
            logger.logLevel = LogLevel.ERROR;
        }

        public void SetLogLevel(LogLevel logLevel)
        {
            logger.logLevel = logLevel;
        }

        /// <summary>
        /// Cuts the text that MethodBase.ToString gives, which starts with the return type, down to
        /// the bare method name for use in log lines.
        /// </summary>
        public string GetCurrentFunctionInfo(MethodBase mbCurrentMethod)
        {
            string strCurrentMethod = mbCurrentMethod.ToString();
            if (strCurrentMethod.IndexOf(" ") > 0)
            {
                // Keeps what lies between the first space and the first parenthesis, so Void
                // SetLogLevel(LogLevel) becomes SetLogLevel. Text with no space after index 0 is
                // returned unchanged.
                strCurrentMethod = strCurrentMethod.Substring(strCurrentMethod.IndexOf(" ") + 1, strCurrentMethod.IndexOf("(") - strCurrentMethod.IndexOf(" ") - 1);
            }

            return strCurrentMethod;
        }

        /// <summary>
        /// Reads the whole file as UTF-8, decrypts it from Base64 with the machine-bound key,
        /// parses the XML and deserializes it to T. A missing file throws from StreamReader. Failed
        /// decryption or parsing is logged and yields default(T), which is null for a class such as
        /// xmlLoginReportLiteConfig.
        /// </summary>
        public T ReadConfig<T>(string strConfFileName)
        {
            T config = default(T);
            string strRead = String.Empty;
            using (StreamReader sr = new StreamReader(strConfFileName, new UTF8Encoding(false)))
            {
                strRead = sr.ReadToEnd();
            }

            // decrypt by ProductID
            var key = Constants.PRODUCT_PASSWORD + GetProductID();
            if (String.IsNullOrEmpty(key))
            {
                logger.write(LogLevel.ERROR, GetCurrentFunctionInfo(MethodBase.GetCurrentMethod()), "Could not get the key.");
                return config;
            }

            // The IV is the ASCII bytes of the same prefix: its 16 characters give the 16 bytes
            // AES needs for a 128-bit block, and WriteConfig uses identical bytes so the two
            // methods round-trip.
            Byte[] bIV = System.Text.Encoding.ASCII.GetBytes(Constants.PRODUCT_PASSWORD);
            string strXmlValue = Aes256decryptBASE64ToString(strRead, key, bIV);

            // parse to Xml Document
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.PreserveWhitespace = true;

            // Deserialize to Object
            try
            {
                // A file that does not decrypt gives an empty string, which LoadXml rejects.
                xmlDoc.LoadXml(strXmlValue);
                using (XmlNodeReader reader = new XmlNodeReader(xmlDoc.DocumentElement))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(T));
                    // The root element must match T's XmlRoot name, which is LoginReportLiteConfig
                    // for the settings class; otherwise Deserialize throws and the catch below
                    // returns the default.
                    config = (T)serializer.Deserialize(reader);
                }
            }
            catch (Exception e)
            {
                logger.write(LogLevel.ERROR, GetCurrentFunctionInfo(MethodBase.GetCurrentMethod()), e.ToString());
                return config;
            }

            return config;
        }

        /// <summary>
        /// Serializes config to XML, encrypts it with the same key and IV that ReadConfig uses, and
        /// overwrites the file with the Base64 text. It returns false only when serialization
        /// throws.
        /// </summary>
        public bool WriteConfig<T>(T config, string strConfigFileName)
        {
            string strXmlValue = string.Empty;
            //　Seriaize to Xml
            try
            {
                var serializer = new XmlSerializer(typeof(T));
                using (MemoryStream buffer = new MemoryStream())
                {
                    serializer.Serialize(buffer, config);
                    // GetBuffer returns the stream's whole backing array, which can be longer than
                    // the data, so Length limits decoding to the bytes actually written.
                    strXmlValue = Encoding.UTF8.GetString(buffer.GetBuffer(), 0, (int)buffer.Length);
                }
            }
            catch (Exception e)
            {
                logger.write(LogLevel.ERROR, GetCurrentFunctionInfo(MethodBase.GetCurrentMethod()), e.ToString());
                return false;
            }

            // encrypt by ProductID
            var key = Constants.PRODUCT_PASSWORD + GetProductID();
            Byte[] bIV = System.Text.Encoding.ASCII.GetBytes(Constants.PRODUCT_PASSWORD);
            string strFile = Aes256encryptStringToBASE64(strXmlValue, key, bIV);
            // Append is false, so the file is replaced, and UTF-8 without a BOM matches the
            // encoding ReadConfig reads with.
            using (var file = new StreamWriter(strConfigFileName, false, new UTF8Encoding(false)))
            {
                file.Write(strFile);
            }

            return true;
        }

        /// <summary>
        /// Reads the Windows serial number through WMI for use in the config key. The result is
        /// empty when no Win32_OperatingSystem instance is returned, and the last instance wins if
        /// there are several.
        /// </summary>
        public string GetProductID()
        {
            string strProductID = string.Empty;

            // OS情報を取得するクエリ
            var queryOS = "SELECT SerialNumber FROM Win32_OperatingSystem";
            // WMI接続用のオブジェクトにクエリを渡す
            using (var mosOS = new ManagementObjectSearcher(queryOS))
            using (ManagementObjectCollection mocOS = mosOS.Get())
            foreach (ManagementObject moOs in mocOS)
            {
                // OSのシリアルを再設定
                strProductID = (string)moOs.GetPropertyValue("SerialNumber");
                // Each ManagementObject is disposed inside the loop, while the searcher and the
                // collection are released by their using statements.
                moOs.Dispose();
            }

            return strProductID;
        }

        /// <summary>
        /// Reverses Aes256encryptStringToBASE64 by turning the Base64 text into bytes, decrypting
        /// them with AES-256-CBC and PKCS7 padding, and reading the result as text. It returns an
        /// empty string on an empty input, key or IV, and on any exception.
        /// </summary>
        public string Aes256decryptBASE64ToString(string strBASE64String, string strKey, Byte[] byteIV)
        {
            String strPlainString = String.Empty;
            Byte[] byteData = null;

            // パラメータチェック
            if (String.IsNullOrEmpty(strBASE64String))
            {
                return strPlainString;
            }

            if (String.IsNullOrEmpty(strKey))
            {
                return strPlainString;
            }

            if (byteIV == null || byteIV.Length <= 0)
            {
                return strPlainString;
            }

            try
            {
                // Malformed Base64 throws FormatException here, which the catch turns into an
                // empty result.
                byteData = Convert.FromBase64String(strBASE64String);
                using (AesCryptoServiceProvider aes = new AesCryptoServiceProvider())
                {
                    // These four settings must equal the encryptor's, or the bytes will not
                    // decrypt.
                    aes.BlockSize = 128;
                    aes.KeySize = 256;
                    aes.Padding = PaddingMode.PKCS7;
                    aes.Mode = CipherMode.CBC;

                    // 暗号化鍵(Sharedキー)
                    // 32バイトサイズ（足りない分は0x00でパディング）
                    byte[] byteUnicodeString;
                    byte[] shareKey;
                    int intcnt = 0;

                    // ShareKeyのパディング
                    byteUnicodeString = System.Text.Encoding.UTF8.GetBytes(strKey);
                    // The key is the first 32 UTF-8 bytes of strKey, zero-filled when shorter: a
                    // 20-byte key gets bytes 20 to 31 set to 0x00, and a 40-byte key loses bytes
                    // 32 to 39.
                    shareKey = new byte[32];
                    for (intcnt = 0; intcnt < 32; intcnt++)
                    {
                        if (intcnt >= byteUnicodeString.Length)
                        {
                            shareKey[intcnt] = 0x00;
                        }
                        else
                        {
                            shareKey[intcnt] = byteUnicodeString[intcnt];
                        }
                    }

                    aes.Key = shareKey;
                    // An IV whose length is not the 16-byte block size is rejected on assignment
                    // and ends in the catch.
                    aes.IV = byteIV;

                    ICryptoTransform decryptor = aes.CreateDecryptor();
                    using (MemoryStream msDecrypt = new MemoryStream(byteData))
                    {
                        // A wrong key normally shows up as a padding error while the last block is
                        // read, which the catch below handles.
                        using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                        {
                            using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                                strPlainString = srDecrypt.ReadToEnd();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // strPlainString is set only after the full read, so any failure returns the empty
                // string.
                logger.write(LogLevel.ERROR, GetCurrentFunctionInfo(MethodBase.GetCurrentMethod()), e.ToString());
            }

            return strPlainString;
        }

        /// <summary>
        /// Encrypts text with AES-256-CBC and PKCS7 padding, using the same 32-byte key padding as
        /// the decryptor, and returns the ciphertext as Base64. An empty input, key or IV, or an
        /// exception, gives an empty string.
        /// </summary>
        public string Aes256encryptStringToBASE64(string strPlainData, string strKey, Byte[] byteIV)
        {
            String strBASE64String = String.Empty;
            Byte[] bByteData = null;

            // パラメータチェック
            if (String.IsNullOrEmpty(strPlainData))
            {
                return strBASE64String;
            }

            if (String.IsNullOrEmpty(strKey))
            {
                return strBASE64String;
            }

            if (byteIV == null || byteIV.Length <= 0)
            {
                return strBASE64String;
            }

            try
            {
                using (AesCryptoServiceProvider aes = new AesCryptoServiceProvider())
                {
                    aes.BlockSize = 128;
                    aes.KeySize = 256;
                    aes.Padding = PaddingMode.PKCS7;
                    aes.Mode = CipherMode.CBC;

                    // 暗号化鍵(Sharedキー)
                    // 32バイトサイズ（足りない分は0x00でパディング）
                    byte[] byteUnicodeString;
                    byte[] shareKey;
                    int intcnt = 0;

                    // ShareKeyのパディング
                    byteUnicodeString = System.Text.Encoding.UTF8.GetBytes(strKey);
                    shareKey = new byte[32];
                    for (intcnt = 0; intcnt < 32; intcnt++)
                    {
                        if (intcnt >= byteUnicodeString.Length)
                        {
                            shareKey[intcnt] = 0x00;
                        }
                        else
                        {
                            shareKey[intcnt] = byteUnicodeString[intcnt];
                        }
                    }

                    aes.Key = shareKey;
                    aes.IV = byteIV;
                    ICryptoTransform encryptor = aes.CreateEncryptor();
                    using (MemoryStream msEncrypt = new MemoryStream())
                    {
                        using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                        {
                            // Disposing the writer flushes it and closes the CryptoStream, which
                            // writes the final padded block; that is why ToArray comes after these
                            // using blocks.
                            using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                            {
                                swEncrypt.Write(strPlainData);
                            }
                        }

                        // ToArray still works on a closed MemoryStream, so the full ciphertext is
                        // copied out here.
                        bByteData = msEncrypt.ToArray();
                    }
                }
            }
            catch (Exception e)
            {
                logger.write(LogLevel.ERROR, GetCurrentFunctionInfo(MethodBase.GetCurrentMethod()), e.ToString());
                return strBASE64String;
            }

            // PKCS7 always adds at least one byte, so 100 plain bytes become 112 cipher bytes and
            // 152 Base64 characters.
            strBASE64String = Convert.ToBase64String(bByteData);
            return strBASE64String;
        }

        /// <summary>
        /// Rereads the settings, then hands one delimited row for the event and a header in the
        /// same column order to a Logger pointed at the configured event file. It returns true once
        /// Message returns.
        /// </summary>
        public bool WriteFileEventMsg(NotificationEvent notificationEvent)
        {
            xmlLoginReportLiteConfig config = ReadConfig<xmlLoginReportLiteConfig>(m_strConfigFileName);

            logger.write(LogLevel.DEBUG, GetCurrentFunctionInfo(MethodBase.GetCurrentMethod()), config.eventLogConfig.strEventLogFileName);

            // A new logger is made on each call at INFO level, separate from this class's system
            // logger.
            Logger eventLogger = new Logger();
            eventLogger.strLogFileName = config.eventLogConfig.strEventLogFileName;
            eventLogger.logLevel = LogLevel.INFO;

            // Twelve column names joined by eleven delimiters, in the same order as the row built
            // below.
            string strHeader = "TimeStamp" + config.eventLogConfig.strEventLogDemiliter 
                             + "Event" + config.eventLogConfig.strEventLogDemiliter
                             + "Domain" + config.eventLogConfig.strEventLogDemiliter
                             + "Username" + config.eventLogConfig.strEventLogDemiliter
                             + "TargetHostName" + config.eventLogConfig.strEventLogDemiliter
                             + "TargetIPv4Address" + config.eventLogConfig.strEventLogDemiliter
                             + "SessionId" + config.eventLogConfig.strEventLogDemiliter
                             + "WinStationName" + config.eventLogConfig.strEventLogDemiliter
                             + "ClientName" + config.eventLogConfig.strEventLogDemiliter
                             + "ClientAddress" + config.eventLogConfig.strEventLogDemiliter
                             + "ClientProtocol" + config.eventLogConfig.strEventLogDemiliter
                             + "ConnectState";

            StringBuilder strMessage = new StringBuilder();
            strMessage.Append(notificationEvent.strTimeStamp + config.eventLogConfig.strEventLogDemiliter);
            strMessage.Append(notificationEvent.strEventType + config.eventLogConfig.strEventLogDemiliter);
            strMessage.Append(notificationEvent.strDomain + config.eventLogConfig.strEventLogDemiliter);
            strMessage.Append(notificationEvent.strUserName + config.eventLogConfig.strEventLogDemiliter);
            strMessage.Append(notificationEvent.strTargetHostName + config.eventLogConfig.strEventLogDemiliter);
            // strTargetAddress fills the column headed TargetIPv4Address.
            strMessage.Append(notificationEvent.strTargetAddress + config.eventLogConfig.strEventLogDemiliter);
            strMessage.Append(notificationEvent.strSessionId + config.eventLogConfig.strEventLogDemiliter);
            strMessage.Append(notificationEvent.strWinStationName + config.eventLogConfig.strEventLogDemiliter);
            strMessage.Append(notificationEvent.strClientName + config.eventLogConfig.strEventLogDemiliter);
            strMessage.Append(notificationEvent.strClientAddress + config.eventLogConfig.strEventLogDemiliter);
            strMessage.Append(notificationEvent.strClientProtocol + config.eventLogConfig.strEventLogDemiliter);
            strMessage.Append(notificationEvent.strConnectState);

            eventLogger.Message(strHeader, strMessage.ToString());

            return true;
        }

        /// <summary>
        /// Fills the configured subject and body templates with the event's values and sends them
        /// by SMTP using the configured server, port, protocol and credentials. It returns true
        /// only when SendMail succeeds without throwing.
        /// </summary>
        public bool SendEventMail(NotificationEvent notificationEvent)
        {
            xmlLoginReportLiteConfig config = ReadConfig<xmlLoginReportLiteConfig>(m_strConfigFileName);

            SmtpMailMessage msg = new SmtpMailMessage();
            msg.From = config.smtpMailConfig.strSmtpSender;
            msg.To = config.smtpMailConfig.strSmtpReceiver;
            string strTmpSubject = config.smtpMailConfig.strSmtpSubject;

            // Each Replace swaps every occurrence of its token, so a token used twice in the
            // template is filled both times.
            strTmpSubject = strTmpSubject.Replace("{Event}", notificationEvent.strEventType);
            strTmpSubject = strTmpSubject.Replace("{Domain}", notificationEvent.strDomain);
            strTmpSubject = strTmpSubject.Replace("{Username}", notificationEvent.strUserName);
            strTmpSubject = strTmpSubject.Replace("{TargetHostName}", notificationEvent.strTargetHostName);
            strTmpSubject = strTmpSubject.Replace("{TargetIPv4Address}", notificationEvent.strTargetAddress);
            strTmpSubject = strTmpSubject.Replace("{SessionId}", notificationEvent.strSessionId);
            strTmpSubject = strTmpSubject.Replace("{WinStationName}", notificationEvent.strWinStationName);
            strTmpSubject = strTmpSubject.Replace("{ClientName}", notificationEvent.strClientName);
            strTmpSubject = strTmpSubject.Replace("{ClientAddress}", notificationEvent.strClientAddress);
            strTmpSubject = strTmpSubject.Replace("{ClientProtocol}", notificationEvent.strClientProtocol);
            strTmpSubject = strTmpSubject.Replace("{ConnectState}", notificationEvent.strConnectState);
            msg.Subject = strTmpSubject;

            string strTmpBody = config.smtpMailConfig.strSmtpBody;
            // The body's list of tokens matches the subject's, plus {TimeStamp}.
            strTmpBody = strTmpBody.Replace("{TimeStamp}", notificationEvent.strTimeStamp);
            strTmpBody = strTmpBody.Replace("{Event}", notificationEvent.strEventType);
            strTmpBody = strTmpBody.Replace("{Domain}", notificationEvent.strDomain);
            strTmpBody = strTmpBody.Replace("{Username}", notificationEvent.strUserName);
            strTmpBody = strTmpBody.Replace("{TargetHostName}", notificationEvent.strTargetHostName);
            strTmpBody = strTmpBody.Replace("{TargetIPv4Address}", notificationEvent.strTargetAddress);
            strTmpBody = strTmpBody.Replace("{SessionId}", notificationEvent.strSessionId);
            strTmpBody = strTmpBody.Replace("{WinStationName}", notificationEvent.strWinStationName);
            strTmpBody = strTmpBody.Replace("{ClientName}", notificationEvent.strClientName);
            strTmpBody = strTmpBody.Replace("{ClientAddress}", notificationEvent.strClientAddress);
            strTmpBody = strTmpBody.Replace("{ClientProtocol}", notificationEvent.strClientProtocol);
            strTmpBody = strTmpBody.Replace("{ConnectState}", notificationEvent.strConnectState);
            msg.Body = strTmpBody;

            SmtpClient client = new SmtpClient();
            // The SMTP client logs to the same system log file, at the level stored in the
            // settings rather than this class's current level.
            client.SetLogFileName(m_strSystemLogFileName);
            client.SetLogLevel(config.config.enumSystemLogLevel);
            client.strSmtpServer = config.smtpMailConfig.strSmtpServer;
            client.intSmtpPort = config.smtpMailConfig.intSmtpPort;
            client.smtpProtocol = config.smtpMailConfig.smtpProtocol;
            client.AuthMethod = config.smtpMailConfig.smtpAuthMethod;
            client.strAuthUserName = config.smtpMailConfig.strSmtpAuthUser;
            client.strAuthPassword = config.smtpMailConfig.strSmtpAuthPassword;
            try
            {
                // SendMail has logged the server's reply and closed the connection.
                if (!client.SendMail(msg))
                    return false;
                logger.write(LogLevel.DEBUG, GetCurrentFunctionInfo(MethodBase.GetCurrentMethod()), "Sended Mail");
            }
            catch (Exception e)
            {
                // The connection is closed before the error is logged and false is returned.
                if (client != null)
                {
                    client.Close();
                }
                logger.write(LogLevel.ERROR, GetCurrentFunctionInfo(MethodBase.GetCurrentMethod()), e.ToString());
                return false;
            }

            if (client != null)
                client.Close();

            return true;
        }
    }
}

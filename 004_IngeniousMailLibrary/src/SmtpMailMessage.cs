/*
 * Holds the sender, recipients, subject, body and encoding that SmtpClient.SendMail turns into one
 * email.
 */
using System.Text;

namespace Ingenious.MailLibrary
{
    public class SmtpMailMessage
    {
        public string From { get; set; }
        public string To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public Encoding encoding { get; set; }
        
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SmtpMailMessage()
        {
            // SendMail copies this encoding into the client, so it governs the wire bytes, the
            // Subject encoding and the charset header.
            encoding = Encoding.GetEncoding(50220);
        }
    }
}

/*
 * Choices for transport security and for the SMTP AUTH mechanism.
 */
namespace Ingenious.MailLibrary
{
    public enum SmtpProtocol
    {
        SMTP,
        STARTTLS,
        SMTPS,
    }

    public enum SmtpAuthMethod
    {
        None,
        Plain,
        Login,
        CramMd5,
    }
}

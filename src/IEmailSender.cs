/// <summary>
/// Sends one email with a subject, a body and an attachment path.
/// </summary>
public interface IEmailSender
{
    void SendMail(string toAddress, string subject, string body, string pathToAttach);
}

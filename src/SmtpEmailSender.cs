using System;
using System.Net.Mail;

/// <summary>
/// Sends mail through the SMTP server of the GOLF_SMTP setting ("host:port", default localhost:25),
/// from the address of GOLF_MAIL_FROM.
/// </summary>
public class SmtpEmailSender : IEmailSender
{
    public void SendMail(string toAddress, string subject, string body, string pathToAttach)
    {
        string[] server = (Environment.GetEnvironmentVariable("GOLF_SMTP") ?? "localhost:25").Split(':');
        string from = Environment.GetEnvironmentVariable("GOLF_MAIL_FROM") ?? "app@localhost";
        using (var message = new MailMessage(from, toAddress, subject, body))
        using (var client = new SmtpClient(server[0], server.Length > 1 ? int.Parse(server[1]) : 25))
        {
            if (!string.IsNullOrEmpty(pathToAttach))
                message.Attachments.Add(new Attachment(pathToAttach));
            client.Send(message);
        }
    }
}

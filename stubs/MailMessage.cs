// Stand-in for the mail library's type of the same name (see the README): a message loaded
// through MimeKit.
using System;
using MimeKit;

namespace ComponentPro.Net.Mail
{
    public class MailMessage
    {
        public MailMessage(string fileName) : this(MimeMessage.Load(fileName))
        {
        }

        internal MailMessage(MimeMessage message)
        {
            From = message.From.ToString();
            To = message.To.ToString();
            Date = message.Date;
            Subject = message.Subject;
            BodyText = message.TextBody;
        }

        public string From { get; }
        public string To { get; }
        public DateTimeOffset Date { get; }
        public string Subject { get; }
        public string BodyText { get; }
    }
}

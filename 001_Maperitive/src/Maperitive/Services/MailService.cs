/*
 * Sends a MailMessage by turning it into a mailto URI and passing that URI to the program runner
 * to launch.
 */
using System;
using System.Net.Mail;
using System.Text;
using Brejc.Common.Misc;

namespace Maperitive.Services
{
    public class MailService : IMailService
    {
        private readonly IProgramRunner programRunner;

        public MailService(IProgramRunner programRunner)
        {
            this.programRunner = programRunner;
        }

        public void Send(MailMessage message)
        {
            string mailProcessArgs = ConstructMailProcessArgs(message);
            this.LaunchMailClient(mailProcessArgs);
        }

        private static string ConstructMailProcessArgs(MailMessage message)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("{0}:", Uri.UriSchemeMailto);
            // Only the first To recipient is used, and CC, BCC and attachments are ignored. An
            // empty To list makes the collection indexer throw ArgumentOutOfRangeException.
            sb.Append(message.To[0].Address);
            sb.Append('?');
            // A null subject or body becomes empty, and EscapeDataString percent-encodes each one,
            // so a subject of "Hi there" becomes subject=Hi%20there.
            sb.AppendFormat("subject={0}", Uri.EscapeDataString(message.Subject ?? String.Empty));
            sb.AppendFormat("&body={0}", Uri.EscapeDataString(message.Body ?? String.Empty));

            return sb.ToString();
        }

        private void LaunchMailClient(string args)
        {
            this.programRunner.Launch(args);
        }
    }
}

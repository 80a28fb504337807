/*
 * Hands a prepared feedback message to the mail service: the support address from the
 * configuration is the recipient and the subject is fixed. Only interactive runs do this, so
 * scripts never open a mail client. A ProgramRunnerException from the mail service is caught and
 * logged as an error with its inner exception's message, and the command does not fail.
 */
using System.Globalization;
using System.Net.Mail;
using Brejc.Common.Commands;
using Brejc.Common.Misc;
using Brejc.Common.Tasks;
using Maperitive.Services;

namespace Maperitive.Commands
{
    [UserCommand(Alias = CommandAlias, Description = "opens your mail client and prepares a mail message to Maperitive's author")]
    public class SendFeedbackCommand : UserCommandBase
    {
        public const string CommandAlias = "send-feedback";
        private readonly IMailService mailService;
        private readonly IMaperitiveConfiguration maperitiveConfiguration;

        public SendFeedbackCommand(IMailService mailService, IMaperitiveConfiguration maperitiveConfiguration)
        {
            this.mailService = mailService;
            this.maperitiveConfiguration = maperitiveConfiguration;
        }

        public override void Execute(ITaskExecutionContext context)
        {
            // The mail service needs a user to finish and send the message, so non-interactive
            // runs return early.
            if (context.IsInteractive == false)
            {
                return;
            }

            MailMessage message = new MailMessage();
            message.To.Add(this.maperitiveConfiguration.MaperitiveSupportMail);
            message.Subject = "Maperitive Feedback";

            // Only ProgramRunnerException is caught; any other exception from Send propagates out
            // of the command.
            try
            {
                this.mailService.Send(message);
            }
            catch (ProgramRunnerException ex)
            {
                context.LogError("Could not send the e-mail: {0}", ex.InnerException.Message);
            }
        }
    }
}

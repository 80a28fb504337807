using System.Net.Mail;
using Maperitive.Services;

namespace Maperitive.Console.DummyImplementations
{
    /// <summary>
    /// The console sends no mail; Send discards the message.
    /// </summary>
    public class DummyMailService : IMailService
    {
        #region IMailService Members

        public void Send(MailMessage message)
        {
        }

        #endregion
    }
}

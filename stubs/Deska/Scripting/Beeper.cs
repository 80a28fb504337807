// Stand-in for the missing Deska framework: the signal played when a long command or script ends.
using System;

namespace Deska.Scripting
{
    public enum MessageBeepType
    {
        Ok,
        Error,
        IconInformation,
        IconError,
    }

    public interface IBeeper
    {
        void Beep(MessageBeepType type);
    }

    public class Beeper : IBeeper
    {
        public void Beep(MessageBeepType type)
        {
            if (!Console.IsOutputRedirected)
            {
                Console.Beep();
            }
        }
    }
}

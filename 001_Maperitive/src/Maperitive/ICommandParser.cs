using System;
using System.Collections.Generic;
using Brejc.Common;
using Brejc.Common.Commands;
using Brejc.Common.Misc;

namespace Maperitive
{
    /// <summary>
    /// Turns command text into user commands and completes partially typed command aliases.
    /// </summary>
    public interface ICommandParser
    {
        IList<Type> CommandTypes { get; }

        /// <summary>
        /// The result is a lease on an IUserCommand rather than a bare instance.
        /// </summary>
        FactoryLease<IUserCommand> Parse(string commandText);

        /// <summary>
        /// Sets and returns the command alias that contains
        /// the specified substring.
        /// 
        /// If exact match is not found, the method returns the current value.
        /// 
        /// If more than one aliases starts with the value, the shortest one gets returned;
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        string AutoCompleteAlias(string value);
    }
}

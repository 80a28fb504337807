/*
 * Turns a line of shell text into a command object. At construction it reads every IUserCommand
 * registration in the chest and maps each alias from the type's UserCommandAttribute to that type.
 * Parse splits off the alias, fetches a new instance from the chest, fills in its arguments
 * through the argument parser and returns it in a lease tied to this factory; Destroy hands
 * instances back to the chest. AutoCompleteAlias works on the same alias table.
 */
using System;
using System.Collections.Generic;
using Brejc.Common.Commands;
using System.Globalization;
using TreasureChest;
using Brejc.Common.Misc;
using System.Linq;

namespace Maperitive
{
    /// <summary>
    /// Default implementation of the <see cref="ICommandParser"/> that uses the chest to instantiate a command.
    /// </summary>
    public class DefaultCommandParser : ICommandParser, IFactory
    {
        private readonly IChestMaster chest;
        private readonly ICommandArgumentsParser commandArgumentsParser;
        /// <summary>
        /// Maps each alias to its command type and is filled only by RegisterCommandType during
        /// construction. Dictionary.Add throws on a duplicate key, so two types that share an alias
        /// make the constructor fail.
        /// </summary>
        private readonly Dictionary<string, Type> commandAliases = new Dictionary<string, Type>();
        private readonly List<Type> commandTypes = new List<Type>();

        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultCommandParser"/> class.
        /// </summary>
        /// <param name="chest">The user command type repository.</param>
        /// <param name="commandArgumentsParser">The command arguments parser.</param>
        public DefaultCommandParser(IChestMaster chest, ICommandArgumentsParser commandArgumentsParser)
        {
            this.chest = chest;
            this.commandArgumentsParser = commandArgumentsParser;
            RegisterAllCommandsFromTheChest();
        }

        /// <summary>
        /// Gets the supported command types.
        /// </summary>
        public IList<Type> CommandTypes
        {
            get
            {   
                return this.commandTypes;
            }
        }

        public string AutoCompleteAlias(string value)
        {
            // Matches the prefix against every registered alias, ignoring case; an empty value
            // matches all of them.
            var keys = this.commandAliases.Keys.Where(alias => alias.StartsWith(value, StringComparison.OrdinalIgnoreCase)).ToList();
            if (keys.Count == 0)
                return null;
            if (keys.Count == 1)
            {
                return keys[0];
            }
            // With several matches, the completion is the prefix shared by the first and last keys
            // after sorting; for example, zoom-all, zoom-in and zoom-out give "zoom-".
            keys.Sort();
            string k1 = keys[0];
            string k2 = keys[keys.Count - 1];
            return FindCommonPrefix(k1, k2);
        }

        /// <summary>
        /// Parses the command from the specified text.
        /// </summary>
        /// <param name="commandText">
        /// Command text: the command alias followed by its arguments. Text starting with <c>//</c> yields no command.
        /// </param>
        /// <returns>
        /// Newly instantiated <see cref="IUserCommand"/> instance.
        /// </returns>
        /// <exception cref="CommandParsingException">When the command is not recognized.</exception>
        public FactoryLease<IUserCommand> Parse(string commandText)
        {
            commandText = commandText.Trim();
            // Lines starting with // are comments and yield a lease that holds null instead of an
            // error.
            if (commandText.StartsWith("//", StringComparison.OrdinalIgnoreCase))
            {
                return new FactoryLease<IUserCommand>(null, this);
            }

            string argsText;
            string alias = SeparateCommandAliasFromArguments(commandText, out argsText);
            // The text is already trimmed, so the alias is empty only when the whole line was
            // blank; that also yields an empty lease.
            if (string.IsNullOrEmpty(alias))
            {
                return new FactoryLease<IUserCommand>(null, this);
            }

            var userCommand = FindCommandByAlias(alias);
            if (userCommand == null)
            {
                throw new CommandParsingException(string.Format(CultureInfo.InvariantCulture, "Command '{0}' not recognized", alias));
            }

            var commandInfo = new CommandInfo(userCommand.GetType());

            // If parsing or assigning the arguments throws, the fetched instance is given back to
            // the chest before the exception is rethrown, so a failed parse leaves no command out
            // on lease.
            try
            {
                var commandArgs = commandArgumentsParser.ParseArgs(commandInfo, argsText);
                // The parsed values are set on the command through CommandInfo and also passed to
                // the command itself through SetCommandArgumentValues.
                commandInfo.AssignArgumentValuesToCommand(userCommand, commandArgs);
                userCommand.SetCommandArgumentValues(commandArgs);
            }
            catch
            {
                this.Destroy(userCommand);
                throw;
            }

            return new FactoryLease<IUserCommand>(userCommand, this);
        }

        public void Destroy(object component)
        {   
            ((ILeaseReturning)this.chest).Return(component);
        }

        private void RegisterAllCommandsFromTheChest()
        {
            // Every type registered for IUserCommand must carry a UserCommandAttribute with at
            // least one alias; otherwise construction throws InvalidOperationException.
            var registrations = this.chest.ServicesRegistry.EnumerateRegistrationsForService(typeof(IUserCommand));
            foreach (var registration in registrations)
            {
                var commandType = registration.ImplType;
                var attrs = commandType.GetCustomAttributes(typeof(UserCommandAttribute), false);
                if (attrs.Length == 0)
                {
                    ThrowNoAliasesException(commandType);
                    return;
                }

                var userCommandAttr = (UserCommandAttribute) attrs[0];
                if (userCommandAttr.Aliases.Length == 0)
                {
                    ThrowNoAliasesException(commandType);
                    return;
                }

                this.RegisterCommandType(commandType, userCommandAttr.Aliases);
            }
        }

        private void RegisterCommandType(Type commandType,  IEnumerable<string> aliases)
        {
            foreach (string alias in aliases)
            {
                commandAliases.Add(alias, commandType);}
            
            commandTypes.Add(commandType);
        }

        private static string FindCommonPrefix(string alias1, string alias2)
        {
            int i = 0;
            while (i < alias1.Length && i < alias2.Length)
            {
                if (alias1[i] != alias2[i])
                {
                    break;
                }
                i++;
            }

            // Characters are compared exactly, one by one; "zoom-in" and "zoom-out" first differ
            // at index 5, which gives "zoom-".
            return alias1.Substring(0, i);
        }

        private static string SeparateCommandAliasFromArguments(string commandText, out string commandArgsText)
        {
            var idx = commandText.IndexOf(' ');
            if (idx == -1)
            {
                commandArgsText = string.Empty;
                return commandText;
            }

            // The arguments keep the space that separates them from the alias, so "zoom-all map"
            // gives the alias "zoom-all" and the arguments " map".
            commandArgsText = commandText.Substring(idx);
            return commandText.Substring(0, idx);
        }

        private IUserCommand FindCommandByAlias(string alias)
        {
            // The alias is lower-cased before lookup, so typing "Zoom-All" finds an entry stored
            // as "zoom-all".
            var lookupAlias = alias.ToLowerInvariant();
            if (commandAliases.ContainsKey(lookupAlias))
            {
                return (IUserCommand)this.chest.Fetch(commandAliases[lookupAlias]).Instance;
            }
            return null;
        }

        private static void ThrowNoAliasesException(Type commandType)
        {
            throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Command type {0} has no aliases defined", commandType.FullName));
        }
    }
}

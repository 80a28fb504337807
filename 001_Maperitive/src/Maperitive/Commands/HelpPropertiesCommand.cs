using System;
using System.Collections.Generic;
using Brejc.Common.Commands;
using Brejc.Common.Props;
using Brejc.Common.Tasks;
using Karta.RenderingRules;

namespace Maperitive.Commands
{
    /// <summary>
	/// Command for displaying a list of rendering rules properties.
	/// </summary>
	[UserCommand(Alias = CommandAlias, Description = "displays a list of all rendering rules properties in Maperitive")]
	public class HelpPropertiesCommand : UserCommandBase
    {
        /// <summary>
        /// Alias for this command.
        /// </summary>
        public const string CommandAlias = "help-properties";

        private readonly IRenderingPropertiesRegistry propertiesRegistry;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="HelpPropertiesCommand"/> class.
		/// </summary>
		/// <param name="propertiesRegistry">The properties registry.</param>
		public HelpPropertiesCommand(IRenderingPropertiesRegistry propertiesRegistry)
		{
            this.propertiesRegistry = propertiesRegistry;
		}

		/// <inheritdoc />
		public override void Execute(ITaskExecutionContext context)
        {
            List<IPropertyDescriptor> propDescs = new List<IPropertyDescriptor>(this.propertiesRegistry.ListRenderingProperties());
			// Properties are listed by Id, ignoring case.
			propDescs.Sort((a, b) => string.Compare(a.Id, b.Id, StringComparison.OrdinalIgnoreCase));
			foreach (var pd in propDescs)
			{
				string dt;
				if (pd.HasTypeHandler)
				{
					dt = pd.TypeHandler.TypeHumanName;
				}
				else
				{
					// Without a type handler, an instance of the native type is created just to
					// read its name. That type needs a public parameterless constructor and must
					// implement ISelfDescribingType, or this throws.
					dt = ((ISelfDescribingType)Activator.CreateInstance(pd.NativeType)).TypeHumanName;
				}
				// The placeholder order prints id, type, scope, then description. Any rendering
				// value other than "local" is shown as global.
				context.Write("{0} ({1}, {3}): {2}", pd.Id, dt, pd["description"], pd["rendering"] == "local" ? "local" : "global");
			}
		}
	}
}

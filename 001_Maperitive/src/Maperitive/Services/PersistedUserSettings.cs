/*
 * Provides the application's user settings as a property bag. Its schema is assembled from every
 * registered settings provider, and its values are backed by a key-value store. Values the bag
 * lacks are read from the store on demand through TryGetValueFromExternalStore, and stored text
 * that fails to parse is deleted so it is not read again. PersistSettings writes every property
 * back as a string, removes keys whose value is null, and then closes the store.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using Brejc.Common.Parsing;
using Brejc.Common.Persistence;
using Brejc.Common.Props;
using log4net;

namespace Maperitive.Services
{
    [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix")]
    public class PersistedUserSettings : PropertiesBag, IUserSettings
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly IKeyValueStore store;

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public PersistedUserSettings(ITypeHandlersRegistry typeHandlersRegistry, IKeyValueStore store, IEnumerable<IUserSettingsProvider> providers)
            : base(new PropertiesSchema(typeHandlersRegistry), false)
        {
            this.store = store;
            var schemaBuilder = new PropertiesSchemaBuilder(this.Schema);
            // Each provider adds its settings to the shared schema, and EnterRuntimeMode is called
            // only after all providers have done so.
            foreach (IUserSettingsProvider provider in providers)
            {
                provider.RegisterSettings(schemaBuilder);
            }

            this.EnterRuntimeMode();
        }

        public void PersistSettings()
        {
            if (log.IsDebugEnabled)
            {
                log.Debug("PersistSettings");
            }
            
            foreach (IProperty pr in this.PropertiesDictionary.Values)
            {
                string id = pr.Descriptor.Id;
                // A null value removes the key, so that setting is not read back from the store
                // later.
                if (pr.Value != null)
                {
                    // Values with a type handler are stored as the handler's text. Any other value
                    // must implement ISelfDescribingType, or the cast throws InvalidCastException.
                    if (pr.Descriptor.HasTypeHandler)
                    {
                        store.Set(id, pr.Descriptor.TypeHandler.ValueToString(pr.Value));
                    }
                    else
                    {
                        store.Set(id, ((ISelfDescribingType)pr.Value).SerializeToString());
                    }
                }
                else
                {
                    store.Remove(id);
                }
            }

            // The store is closed only after every property has been written or removed.
            this.store.CloseStore();
        }

        /// <summary>
        /// Consults the external store.
        /// </summary>
        /// <param name="propertyId">Property unique identifier.</param>
        /// <param name="value">Property value read from the store.</param>
        /// <returns>True if property found, false otherwise.</returns>
        protected override bool TryGetValueFromExternalStore(string propertyId, out object value)
        {
            // value stays null on every path that returns false.
            value = null;
            IPropertyDescriptor pd = Schema.GetPropertyDescriptor(propertyId);
            if (store.Has(propertyId))
            {
                try
                {
                    ParsingContext pc = new ParsingContext();
                    if (pd.HasTypeHandler)
                    {
                        value = pd.TypeHandler.ParseValue(propertyId, store.Get(propertyId), pc);
                    }
                    else
                    {
                        // Types without a handler are created through their parameterless
                        // constructor and parse the stored text themselves.
                        ISelfDescribingType val = (ISelfDescribingType)Activator.CreateInstance(pd.NativeType);
                        val.Parse(store.Get(propertyId), pc);
                        value = val;
                    }

                    // Any error or warning counts as a failed read: the entry is deleted from the
                    // store, a warning is logged, and false is returned.
                    if (pc.HasAnyErrorsOrWarnings)
                    {
                        this.store.Remove(propertyId);
                        log.WarnFormat("User setting '{0}' value read from the store was incompatible and was removed. Reason: {1}", propertyId, pc.Errors[0]);
                    }
                    else
                    {
                        return true;
                    }
                }
                catch (FormatException fex)
                {
                    // A FormatException is handled the same way. Other exceptions propagate to the
                    // caller.
                    this.store.Remove(propertyId);
                    log.WarnFormat("User setting '{0}' value read from the store was incompatible and was removed. Reason: {1}", propertyId, fex);
                }
            }

            return false;
        }
    }
}

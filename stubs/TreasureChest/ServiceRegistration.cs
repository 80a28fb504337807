// Stand-in for the missing TreasureChest container: one registration (services, implementation, lifestyle, extras).
using System;
using System.Collections.Generic;

namespace TreasureChest
{
    public class ServiceRegistration
    {
        private readonly List<Type> serviceTypes = new List<Type>();
        private readonly Dictionary<string, object> args = new Dictionary<string, object>();
        private readonly List<Action<object>> onCreateActions = new List<Action<object>>();
        private readonly List<Action<object>> onDestroyActions = new List<Action<object>>();

        /// <summary>
        /// The implementation type; null means: find the single implementation of the first service type at the first fetch.
        /// </summary>
        public Type ImplType { get; set; }

        public LifestyleBase RegistrationHandler { get; set; }

        public IList<Type> ServiceTypes
        {
            get { return this.serviceTypes; }
        }

        internal IDictionary<string, object> Args
        {
            get { return this.args; }
        }

        internal Func<Chest, object> FactoryMethod { get; set; }

        internal IList<Action<object>> OnCreateActions
        {
            get { return this.onCreateActions; }
        }

        internal IList<Action<object>> OnDestroyActions
        {
            get { return this.onDestroyActions; }
        }
    }
}

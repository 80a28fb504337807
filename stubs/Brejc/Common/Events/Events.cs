// Stand-in for the missing Brejc.Common library: generic event arguments and handlers, and the event aggregator.
using System;
using System.Collections.Generic;
using System.Linq;
using Brejc.Common.Props;

namespace Brejc.Common.Events
{
    public delegate void GenericEventHandler<T>(object sender, EventArgs<T> e);

    public delegate void GenericEventHandler<T1, T2>(object sender, EventArgs<T1, T2> e);

    public class EventArgs<T> : EventArgs
    {
        public EventArgs(T value)
        {
            this.Value = value;
        }

        public T Value { get; private set; }
    }

    public class EventArgs<T1, T2> : EventArgs
    {
        public EventArgs(T1 value1, T2 value2)
        {
            this.Value1 = value1;
            this.Value2 = value2;
        }

        public T1 Value1 { get; private set; }

        public T2 Value2 { get; private set; }
    }

    /// <summary>Sent when properties (user settings) change.</summary>
    public class PropertiesEventArgs : EventArgs
    {
        private readonly IList<string> propertyIds;

        public PropertiesEventArgs(IProperties properties, IEnumerable<string> propertyIds)
        {
            this.Properties = properties;
            this.propertyIds = propertyIds.ToList();
        }

        public IProperties Properties { get; private set; }

        public bool HasOneOf(params string[] propertyIds)
        {
            return propertyIds.Any(id => this.propertyIds.Contains(id));
        }
    }

    public interface IListener<T>
    {
        void HandleEvent(T message);
    }

    public interface IEventAggregator
    {
        /// <summary>Registers every <see cref="IListener{T}"/> the object implements.</summary>
        void Subscribe(object listener);

        void SendMessage<T>(T message);
    }

    public class DefaultEventAggregator : IEventAggregator
    {
        private readonly List<object> listeners = new List<object>();

        public void Subscribe(object listener)
        {
            lock (this.listeners)
            {
                if (!this.listeners.Contains(listener))
                {
                    this.listeners.Add(listener);
                }
            }
        }

        public void SendMessage<T>(T message)
        {
            List<IListener<T>> receivers;
            lock (this.listeners)
            {
                receivers = this.listeners.OfType<IListener<T>>().ToList();
            }

            foreach (IListener<T> receiver in receivers)
            {
                receiver.HandleEvent(message);
            }
        }

        /// <summary>Passes on every change of the user settings as a <see cref="PropertiesEventArgs"/> message.</summary>
        public void ConfigureUserSettingsListening(IUserSettings userSettings)
        {
            userSettings.PropertiesChanged += (sender, e) => this.SendMessage(e);
        }
    }
}

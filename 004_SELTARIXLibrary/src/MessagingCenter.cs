/*
 * Routes messages to callbacks by a channel key made from the short name of T plus the event
 * string, so same-named types in different namespaces share a channel. Send delivers at once to
 * current listeners and keeps nothing, while Delegate stores the message and pushes it to
 * listeners. Subscribe replays every stored message to the new listener. One lock on the
 * subscriber dictionary guards both dictionaries, and callbacks run while it is held.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELTARIX.Library {
    public class MessagingCenter {

        private Dictionary<String, List<Action<object[]>>> subscribers = new Dictionary<string, List<Action<object[]>>>();
        /// <summary>
        /// Only Delegate adds here and nothing removes entries, so stored messages outlive Clear.
        /// </summary>
        private Dictionary<String, List<Object[]>> messages = new Dictionary<string, List<Object[]>>();

        public static MessagingCenter Singleton;

        /// <summary>
        /// With two stored messages and a third listener added, newListener skips the first two
        /// listeners and replays both messages to the new one; otherwise each listener gets only
        /// the newest message.
        /// </summary>
        private void fireSubscribers<T>(String evt, bool newListener)
        {
            lock (this.subscribers)
            {
                if (!this.subscribers.ContainsKey(typeof(T).Name + "." + evt) ||
                    !this.messages.ContainsKey(typeof(T).Name + "." + evt)
                    )
                {
                    return;
                }


                // A new listener gets every stored message; a new message goes to every listener.
                var listeners = this.subscribers[typeof(T).Name + "." + evt];
                var stored = this.messages[typeof(T).Name + "." + evt];
                // The copy lets a callback subscribe to the same channel without breaking this
                // loop.
                foreach (Action<object[]> a in listeners.Skip(newListener ? listeners.Count - 1 : 0).ToList())
                {
                    foreach (object[] p in stored.Skip(newListener ? 0 : stored.Count - 1)) {
                        a.Invoke(p);
                    }
                }
            }
        }


        public void Clear<T>(String evt)
        {
            lock (this.subscribers)
            {
                if (!this.subscribers.ContainsKey(typeof(T).Name + "." + evt))
                {
                    this.subscribers.Add(typeof(T).Name + "." + evt, new List<Action<object[]>>());
                }

                // Only listeners are dropped; stored messages stay and are replayed to the next
                // subscriber.
                this.subscribers[typeof(T).Name + "." + evt].Clear();
            }
        }

        public void Subscribe<T>(String evt, Action<object[]> func)
        {
            lock (this.subscribers)
            {
                if (!this.subscribers.ContainsKey(typeof(T).Name + "." + evt))
                {
                    this.subscribers.Add(typeof(T).Name + "." + evt, new List<Action<object[]>>());
                }

                this.subscribers[typeof(T).Name + "." + evt].Add((object[] data) => { func(data); });
                this.fireSubscribers<T>(evt, true);
            }
        }

        public void Subscribe<T, T1>(String evt, Action<T1> func)
        {
            // Fewer elements than the action takes throws IndexOutOfRangeException, and a
            // mismatched element type throws InvalidCastException.
            this.Subscribe<T>(evt, (object[] data) => { func((T1)data[0]); });
        }

        public void Subscribe<T, T1, T2>(String evt, Action<T1, T2> func)
        {
            this.Subscribe<T>(evt, (object[] data) => { func((T1)data[0], (T2)data[1]); });
        }

        public void Subscribe<T, T1, T2, T3>(String evt, Action<T1, T2, T3> func)
        {
            this.Subscribe<T>(evt, (object[] data) => { func((T1)data[0], (T2)data[1], (T3)data[2]); });
        }

      
        public void Subscribe<T, T1, T2, T3, T4>(String evt, Action<T1, T2, T3, T4> func)
        {
            this.Subscribe<T>(evt, (object[] data) => { func((T1)data[0], (T2)data[1], (T3)data[2], (T4)data[3]); });
        }

        /// <summary>
        /// With no subscribers the message is dropped and is not stored for later ones.
        /// </summary>
        public void Send<T>(String evt, params Object[] p)
        {
            lock (this.subscribers)
            {
                if (!this.subscribers.ContainsKey(typeof(T).Name + "." + evt))
                {
                    return;
                }


                foreach (Action<object[]> a in this.subscribers[typeof(T).Name + "." + evt].ToList())
                {
                    a(p);
                }
            }
        }

        public void Delegate<T>(String evt, params Object[] p)
        {
            lock (this.subscribers)
            {
                if (!this.messages.ContainsKey(typeof(T).Name + "." + evt))
                {
                    this.messages.Add(typeof(T).Name + "." + evt, new List<object[]>());
                }

                // The array is stored as passed and is replayed to later subscribers.
                this.messages[typeof(T).Name + "." + evt].Add(p);
                this.fireSubscribers<T>(evt, false);
            }
        }
    }
}

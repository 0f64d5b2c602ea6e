/*
 * Keeps stat definitions and their counters in two dictionaries keyed by stat ID, and forwards
 * counter changes to listeners chosen by regular expression. RegisterStat fills both dictionaries
 * and subscribes to the new counter. GetStatData creates and registers a stat the first time an ID
 * is requested. Each counter change walks the listener list and calls every listener whose Regex
 * matches the ID. Dispose removes the counter subscriptions, and EnsureOnChangeHandlers restores
 * them without doubling.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Evdarel.StatSystem.Items;
using UnityEngine;
namespace Evdarel.StatSystem.Inventory
    {  
    [Serializable]
    public class StatInventory : IStatInventory, IDisposable
    {
          
        /// <summary>
        /// Counters by ID. This one is assigned in the constructor, while Items and the listener
        /// list use field initializers.
        /// </summary>
        protected IDictionary< string, IStatData > Data;  
        protected IDictionary<string, IStat > Items = new Dictionary<string, IStat>();
        /// <summary>
        /// Marked NonSerialized, so listener registrations are not part of the serialized
        /// inventory.
        /// </summary>
        [NonSerialized]
        protected List< OnStatChangePair > _onStatChangeListeners = new List< OnStatChangePair >();

          
        protected struct OnStatChangePair
        {
            public readonly Regex Regex;
            public readonly OnStatChangeListener Listener;

            public OnStatChangePair(Regex regex, OnStatChangeListener listener)
            {
                Regex = regex;
                Listener = listener;
            }
        }
          
        public StatInventory(){
            Data = new Dictionary<string, IStatData>();
        }
          
        public IStat GetStat(string id)
        {
            Items.TryGetValue(id, out var value);
            return value;
        }
          
        public IEnumerable<IStat> EnumerateStats()
        {
            return Items.Values;
        }
          
        /// <summary>
        /// With create false, an unknown ID returns null. Otherwise,
        /// GetStatData&lt;BaseStat&gt;("kills") on an empty inventory makes a stat whose ID, Name
        /// and Description are all "kills". It registers that stat and returns its counter with
        /// Collected 0.
        /// </summary>
        public IStatData GetStatData< T > (string id, bool create = true) where T : BaseStat, new()
        {
            var found = Data.TryGetValue(id, out var value);
            if(!found)
            {
                if(create)
                {
                    var stat = new T();
                    stat.ID = id;
                    stat.Name = id;
                    stat.Description = id;
                      
                    RegisterStat(stat);
                }
            }
              
            // Looks up again because registration may have just added the entry; if the ID was
            // already present, this repeats the first lookup.
            Data.TryGetValue(id, out value);
            return value;
        }
          
        public IStatData GetStatData < T > (IStat stat, bool create = true) where T : BaseStat, new()
        {
            return GetStatData< T >(stat.ID, create);
        }
          
        public IStatData GetStatData(string id, bool create = true)
        {
            return GetStatData< BaseStat >(id, create);
        }
          
        public IStatData GetStatData(IStat stat, bool create = true)
        {
            return GetStatData(stat.ID, create);
        }
          
        /// <summary>
        /// The first registration wins: a second call with the same ID keeps the stored stat and
        /// counter and does not subscribe again.
        /// </summary>
        public void RegisterStat(IStat stat)
        {
            if(!Items.ContainsKey(stat.ID))
            {
                Items.Add(stat.ID, stat);
            }
              
            if (Data.ContainsKey(stat.ID)) return;
              
            var instance = new BaseStatData(stat.ID);

            Data.Add(stat.ID, instance);
            instance.OnChange += OnStatDataChange;
        }
          
        public void RegisterOnStatChange(Regex id, OnStatChangeListener listener)
        {
            _onStatChangeListeners.Add(new OnStatChangePair(id, listener));
        }
        public void UnregisterOnStatChange(Regex id, OnStatChangeListener listener)
        {
            // Regex does not override Equals, so only the same Regex instance used at registration
            // matches. A new Regex with the same pattern removes nothing.
            _onStatChangeListeners.RemoveAll(pair => pair.Regex.Equals(id) && pair.Listener == listener);
        }

          
        /// <summary>
        /// A listener registered with Regex "^enemy" receives (data, 3) when counter "enemy_orc"
        /// gets Increment(3). IsMatch is unanchored, so a pattern without anchors matches anywhere
        /// in the ID.
        /// </summary>
        private void OnStatDataChange(IStatData data, int valueChange)
        {
            // Using this instead of a foreach, to reduce GC Allocations
            for(int i = 0; i < _onStatChangeListeners.Count; i++)
            {
                OnStatChangePair pair = _onStatChangeListeners[i];

                Regex regex = pair.Regex;
                OnStatChangeListener listener = pair.Listener;

                string ID = data.ID;

                // A null ID logs the warning once per listener, and no listener is called.
                if(ID == null)
                {
                    Debug.LogWarning("ID of StatData is null! Cannot trigger stat data changed event.");
                    continue;
                }

                // Null listeners stay in the list but are never called.
                if(regex.IsMatch(ID) && listener != null)
                {
                    listener(data, valueChange);
                }
            }
        }
        protected void TearDownOnChangeHandlers()
        {
            foreach (IStatData stat in Data.Values)
            {
                stat.OnChange -= OnStatDataChange;
            }
        }
        protected void EnsureOnChangeHandlers()
        {
            // Removing first stops counters that are already subscribed from getting a second
            // subscription; removing an absent handler does nothing.
            TearDownOnChangeHandlers();
            foreach (IStatData stat in Data.Values)
            {
                stat.OnChange += OnStatDataChange;
            }
        }

        #region IDisposable Support

        /// <summary>
        /// Only the disposing path does any cleanup; with disposing false nothing happens.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if(disposing)
            {
                TearDownOnChangeHandlers();
            }
        }

        /// <inheritdoc />
        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        #endregion


    }
    }

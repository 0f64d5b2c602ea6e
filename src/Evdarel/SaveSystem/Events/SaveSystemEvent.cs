/*
 * Keeps an ordered list of handlers and calls each one with this event as sender. Subscribe allows
 * duplicates, so a handler added twice runs twice, and Unsubscribe removes only one occurrence.
 */
using System;
using System.Collections.Generic;

namespace Evdarel.SaveSystem.Events
{
    public sealed class SaveSystemEvent
    {
        private IList<EventHandler<SaveSystemEventArgs>> _subscribers =
            new List<EventHandler<SaveSystemEventArgs>>();

        public SaveSystemEvent()
        {
        }

        public void Subscribe(EventHandler<SaveSystemEventArgs> action)
        {
            _subscribers.Add(action);
        }

        public void Unsubscribe(EventHandler<SaveSystemEventArgs> action)
        {
            _subscribers.Remove(action);
        }

        public void Invoke(SaveSystemEventArgs args)
        {
            for (var i = 0; i < _subscribers.Count; i++)
            {
                var handler = _subscribers[i];
                // Null entries are skipped, since Subscribe accepts null.
                handler?.Invoke(this, args);
            }
        }

        public void CopyInto(SaveSystemEvent other)
        {
            for (var i = 0; i < _subscribers.Count; i++)
            {
                // Adds to the other event's existing handlers without clearing them.
                other.Subscribe(_subscribers[i]);
            }
        }
	}
}

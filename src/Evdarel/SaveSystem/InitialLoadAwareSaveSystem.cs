/*
 * Holds a save system's initial-load callbacks so they survive replacement of the system instance.
 */
using System;

namespace Evdarel.SaveSystem
{
    public class InitialLoadAwareSaveSystemMemento
    {
        public InitialLoadAwareSaveSystemMemento(Action onInitialLoadActions)
        {
            OnInitialLoadActions = onInitialLoadActions;
        }

        public Action OnInitialLoadActions { get; private set; }
    }
}

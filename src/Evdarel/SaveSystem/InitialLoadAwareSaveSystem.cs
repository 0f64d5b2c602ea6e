using System;

namespace Evdarel.SaveSystem
{
    public interface IInitialLoadAwareSaveSystem : ISaveSystem
    {
        bool InitalLoadPerformed { get; }
        event Action OnInitialLoadPerformed;
        InitialLoadAwareSaveSystemMemento CreateLoadAwareMemento();
        void ApplyLoadAwareMemento(InitialLoadAwareSaveSystemMemento memento);
    }

    /// <summary>
    /// Carries the initial-load subscribers from a disposed system to its replacement; the
    /// performed flag is not carried.
    /// </summary>
    public class InitialLoadAwareSaveSystemMemento
    {
        public InitialLoadAwareSaveSystemMemento(Action onInitialLoadActions)
        {
            OnInitialLoadActions = onInitialLoadActions;
        }

        public Action OnInitialLoadActions { get; private set; }
    }
}

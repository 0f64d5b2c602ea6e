/*
 * This interface extends ISaveSystem with a flag and an event for the first completed load. It
 * also adds methods to create and apply an InitialLoadAwareSaveSystemMemento.
 */
using System;
using Evdarel.SaveSystem.SaveStrategies;

namespace Evdarel.SaveSystem
{
    public interface IInitialLoadAwareSaveSystem : ISaveSystem, IDisposable
    {
        bool InitalLoadPerformed { get; }
        event Action OnInitialLoadPerformed;
        InitialLoadAwareSaveSystemMemento CreateLoadAwareMemento();
        void ApplyLoadAwareMemento(InitialLoadAwareSaveSystemMemento memento);
    }
}

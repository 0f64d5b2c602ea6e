/*
 * Base for save strategies that run work on background threads and deliver results on the Unity
 * main thread. RunAsync starts one thread per job and records it in a shared context list. A
 * hidden helper component polls that list in FixedUpdate, and for each finished thread it joins
 * it, runs the callback and drops the context. Jobs run one at a time because each holds the
 * action lock for its whole run. The constructor creates a GameObject, so it must run on the Unity
 * main thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Evdarel.SaveSystem.Events;
using Evdarel.SaveSystem.SerializeMethods;
using UnityEngine;

namespace Evdarel.SaveSystem.SaveStrategies
{
    public abstract class BaseAsyncSaveStrategy : BaseSaveStrategy
    {
        private readonly AsyncSaveStrategyHelper _helper;
        /// <summary>
        /// Shared between worker threads and the helper; read or changed only under _contextsLock.
        /// </summary>
        private readonly IList<ThreadContext> _contexts;

        private object _contextsLock;
        private readonly object _actionLock = new object();

        protected class AsyncReturnValue<T>  
        {
            public AsyncReturnValue(T data, ResultState state) {
                Data = data;
                State = state;
            }

            public T Data { get; private set; }
            public ResultState State { get; private set; }
        }

        private class ThreadContext
        {
            public Thread Thread { get; set; }
            public Action Callback { get; set; }
            public object ReturnValue { get; set; }
        }
        
        public BaseAsyncSaveStrategy(ISerializeMethod saveMethod) : base(saveMethod) {
            _contextsLock = new object();
            _helper = new GameObject("AsyncSaveStrategyHelper").AddComponent<AsyncSaveStrategyHelper>();
            _contexts = new List<ThreadContext>();
            _helper.Strategy = this;
        }

        // -- Utilities
        protected void RunAsync<T>(Func<AsyncReturnValue<T>> action, Action<AsyncReturnValue<T>> callback) {
            lock (_contextsLock) {
                var context = new ThreadContext();
                _contexts.Add(context);

                var thread = new Thread(() => {
                    // The worker holds a separate lock for the whole action, so other jobs wait until
                    // it finishes. The shared lock is only held to store the result.
                    lock (_actionLock) {
                        var result = action();
                        lock (_contextsLock) {
                            context.ReturnValue = result;
                        }
                    }
                });

                var localCallback = callback;
                
                // Reads the result under the same lock the worker used to store it; the helper
                // calls this only after the thread has ended.
                Action internalCallback = () => {
                    AsyncReturnValue<T> ret;
                    
                    lock (_contextsLock) {
                        ret = (AsyncReturnValue<T>) context.ReturnValue;
                    }
                    
                    localCallback(ret);
                };

                context.Thread = thread;
                context.Callback = internalCallback;

                // The thread starts while the lock is still held. The context is already in the
                // list before the worker starts.
                thread.Start();
            }
        }

        private class AsyncSaveStrategyHelper : MonoBehaviour
        {
            public BaseAsyncSaveStrategy Strategy { get; set; }

            private void FixedUpdate() {
                if (Strategy == null) return;
                
                lock (Strategy._contextsLock) {
                    // The index advances only when nothing was removed, because RemoveAt shifts
                    // the next context into slot i.
                    for (var i = 0; i < Strategy._contexts.Count;) {
                        var context = Strategy._contexts[i];
                        if (!context.Thread.IsAlive) {
                            context.Thread.Join();                    
                            // Callbacks run while _contextsLock is held; a callback that calls
                            // RunAsync re-enters the lock on this thread, and its new context is
                            // appended and checked by this same loop because Count is reread each
                            // pass.
                            context.Callback();
                            Strategy._contexts.RemoveAt(i);
                        }
                        else {
                            i++;
                        }
                    }
                }
            }
        }
    }
}

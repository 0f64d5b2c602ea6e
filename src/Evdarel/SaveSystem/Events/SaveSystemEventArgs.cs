/*
 * Carries the outcome of an operation to SaveSystemEvent handlers: the result state, the save
 * types processed and an optional exception, all fixed at construction.
 */
using Evdarel.SaveSystem.SType;
using System;

namespace Evdarel.SaveSystem.Events
{
    public class SaveSystemEventArgs : EventArgs
    {
        public SaveSystemEventArgs(ResultState state, SaveType[] processedSaveType, Exception e = null)
        {
            Error = e;
            State = state;
            ProcessedSaveType = processedSaveType;
        }
        
        public ResultState State { get; private set; }
        public SaveType[] ProcessedSaveType { get; private set; }
        public Exception Error { get; private set; }
    }
}

/*
 * Immutable pair of a ResultState and a payload of type T, set once by the constructor.
 */
namespace Evdarel.SaveSystem.Events
{
    public struct CallbackData<T>
    {
        public readonly ResultState State;
        public readonly T Data;

        public CallbackData(ResultState state, T data)
        {
            this.State = state;
            this.Data = data;
        }
    }
}

/*
 * ResultState defines result codes with explicit values: 0 for Successful and 1 through 9 for the
 * other outcomes.
 */
namespace Evdarel.SaveSystem.Events
{
    public enum ResultState
    {
        Successful = 0,
        NonExistent = 1,
        Canceled = 2,
        NotReady = 3,
        Corrupt = 4,
        ApiFailure = 5,
        ExceptionThrown = 6,
        LogicError = 7,
        OtherError = 8,
        AggregatedError = 9
    }
}

/*
 * IStatData is a per-stat counter with a Collected value and increment and decrement methods whose
 * amount defaults to 1. Its change event passes an int difference.
 */
namespace Evdarel.StatSystem.Items
{
    public delegate void OnStatDataChange (IStatData data, int valueDifference);
    public interface IStatData
    {
        event OnStatDataChange OnChange;
        string ID { get; set; }
        int Collected {get; set; }
        void Increment (int amount = 1);
        void Decrement (int amount = 1);
    }
}

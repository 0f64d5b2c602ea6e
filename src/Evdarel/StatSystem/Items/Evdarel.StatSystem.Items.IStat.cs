/*
 * IStat describes a stat through settable ID, Name and Description strings.
 */
namespace Evdarel.StatSystem.Items
{
    public interface IStat
    {
        string ID { get; set; }
        string Name { get; set; }
        string Description { get; set; }
    }
}

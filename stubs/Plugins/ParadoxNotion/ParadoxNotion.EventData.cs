// Stand-in for ParadoxNotion's EventData (plug-in stand-in): a named event sent to graph tasks.
namespace ParadoxNotion
{
    public class EventData
    {
        public string name { get; private set; }
        public EventData(string name) { this.name = name; }
    }
}

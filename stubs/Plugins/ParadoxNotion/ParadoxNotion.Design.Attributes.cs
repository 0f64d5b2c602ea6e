// Stand-in for ParadoxNotion's inspector attributes (plug-in stand-in): markers only, read by no editor here.
using System;

namespace ParadoxNotion.Design
{
    public class NameAttribute : Attribute
    {
        public readonly string name;
        public NameAttribute(string name) { this.name = name; }
    }

    public class CategoryAttribute : Attribute
    {
        public readonly string category;
        public CategoryAttribute(string category) { this.category = category; }
    }

    public class DescriptionAttribute : Attribute
    {
        public readonly string description;
        public DescriptionAttribute(string description) { this.description = description; }
    }

    public class EventReceiverAttribute : Attribute
    {
        public readonly string[] eventMessages;
        public EventReceiverAttribute(params string[] eventMessages) { this.eventMessages = eventMessages; }
    }

    public class SliderFieldAttribute : Attribute
    {
        public readonly float min, max;
        public SliderFieldAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    public class ShowIfAttribute : Attribute
    {
        public readonly string fieldName;
        public readonly int checkValue;
        public ShowIfAttribute(string fieldName, int checkValue) { this.fieldName = fieldName; this.checkValue = checkValue; }
    }

    public class TagFieldAttribute : Attribute { }

    public class RequiredFieldAttribute : Attribute { }

    public class BlackboardOnlyAttribute : Attribute { }
}

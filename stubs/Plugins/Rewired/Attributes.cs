// Stand-in for Rewired's attributes (Rewired plug-in stand-in): the constants class marks and the action id drawer.
using System;

namespace Rewired.Dev
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ActionIdFieldInfoAttribute : Attribute
    {
        public string categoryName;
        public string friendlyName;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class PlayerIdFieldInfoAttribute : Attribute
    {
        public string friendlyName;
    }
}

namespace Rewired
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ActionIdPropertyAttribute : Attribute
    {
        public Type Type { get; }

        public ActionIdPropertyAttribute(Type type)
        {
            Type = type;
        }
    }
}

/*
 * Empty marker attribute allowed only on methods; it carries no data.
 */
using System;

namespace Evdarel.SaveSystem.Attributes
{
    [AttributeUsage(AttributeTargets.Method)]
    public class BeforeDeleteAttribute : Attribute
    {
    }
}

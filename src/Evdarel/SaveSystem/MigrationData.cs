/*
 * Pairs a reflected field or property with a value; both can be replaced after construction.
 */
using System.Reflection;

namespace Evdarel.SaveSystem
{
    public class MigrationData
    {
        public MigrationData(MemberInfo memberInfo, object value) {
            MemberInfo = memberInfo;
            Value = value;
        }

        public MemberInfo MemberInfo { get; set; }

        public object Value { get; set; }
    }
}

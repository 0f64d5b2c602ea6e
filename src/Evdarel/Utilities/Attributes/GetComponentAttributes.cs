/*
 * Four empty marker attributes deriving from PropertyAttribute; they store nothing and differ only
 * in type.
 */
using UnityEngine;

namespace Evdarel.Utilities.Attributes {
    public class GetComponentAttribute : PropertyAttribute { }
    public class GetComponentInChildrenAttribute : PropertyAttribute { }
    public class GetComponentInParentAttribute : PropertyAttribute { }
    public class HideIfExistsOnSceneAttribute : PropertyAttribute { }
}

// Stand-in for Unity's UnassignedReferenceException (engine stand-in).
using System;

namespace UnityEngine
{
    public class UnassignedReferenceException : SystemException { }
}

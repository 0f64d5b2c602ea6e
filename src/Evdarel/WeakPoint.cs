/*
 * Links this object to a sky actor view through one public field.
 */
using UnityEngine;

namespace Evdarel
{
public class WeakPoint : MonoBehaviour
{

public ISkyActorView mySkyActor;

}

}

/*
 * Empty component that only marks its GameObject as implementing ICannotCollect.
 */
using Evdarel.Interfaces;
using UnityEngine;

namespace Assets.Scripts.Actors.OldAI.AIFlocking
{
    public class CannotCollect : MonoBehaviour, ICannotCollect
    {
    }
}

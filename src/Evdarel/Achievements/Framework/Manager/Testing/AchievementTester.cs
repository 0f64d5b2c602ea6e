/*
 * An empty Unity component: it has no fields or methods of its own.
 */
namespace Evdarel.Achievements.Framework.Manager.Testing
{
    using UnityEngine;

    public class AchievementTester : MonoBehaviour
    {
    }
}

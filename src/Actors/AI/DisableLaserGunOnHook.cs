/*
 * Turns a laser gun's permission to shoot on and off through the IActivable calls, and also stops
 * any laser that is firing when deactivated.
 */
using ActionAI.Core.AIMisc;
using UnityEngine;

namespace Actors.AI
{
    public class DisableLaserGunOnHook : MonoBehaviour, IActivable
    {
        [SerializeField]
        private Evdarel.LaserGunView _laserGunView;
        
        public void Activate()
        {
            _laserGunView.CanShoot = true;
        }

        public void Deactivate()
        {
            _laserGunView.CanShoot = false;
            _laserGunView.StopLaser();
        }
    }
}

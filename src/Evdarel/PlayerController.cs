/*
 * Turns player input into turret aim stored on PlayerModel and routes gameplay events such as fish
 * and whale pickups, portal entry and health state to the model, encyclopedia and stat inventory.
 * Aim comes either from a stick angle offset by the camera's yaw, or from a mouse ray meeting a
 * horizontal plane at the turret's height. While the invincibility cheat is on, damage and
 * collisions are skipped before any base handling.
 */
namespace Evdarel
{
    using UnityEngine;
    using Evdarel.Data;

    public class PlayerController : SkyActorController<PlayerModel>
    {
        public void TurretRotationStick(Vector2 rightAxis, Vector3 planePos)
        {
            // planePos.x and z are used as Euler angles around the stick-derived yaw; the camera
            // yaw is then applied on top, e.g. stick (1,0) gives 90°, and with camera yaw 30 and
            // zero x/z the turret faces 120°.
            Vector3 targetEuler = new Vector3(planePos.x, this.CalculateRotation(rightAxis.x, rightAxis.y), planePos.z);
            this.Model.TurretRotation = Quaternion.Euler(targetEuler);
            this.Model.TurretRotation = this.Model.TurretRotation * Quaternion.Euler(new Vector3(0f, Camera.main.transform.eulerAngles.y, 0f));
        }
        public float CalculateRotation(float horizontal, float vertical)
        {
            return Mathf.Atan2(horizontal, vertical) * 57.29578f;
        }

        public Vector3 MousePosPerspectivic(Vector3 inputPos, Vector3 camPos, Vector3 turretPos)
        {
            // Keeps the input x and y and replaces z with the camera's height above the turret.
            return new Vector3(inputPos.x, inputPos.y, camPos.y - turretPos.y);
        }

        public void IniComboStats()
        {
            // Replaces any existing stats with a fresh, empty instance, discarding recorded kills
            // and combo.
            this.Model.Kills = new ComboStats();
        }
        
        public void TurretRotation(Vector3 mousePos, Vector3 turretPos)
        {
            // All three points are at the turret's height, so this is the horizontal plane through
            // the turret.
            Plane plane = new Plane(turretPos + Vector3.forward, turretPos + Vector3.right, turretPos + Vector3.left);
            Ray ray = this.Model.MainCamera.ScreenPointToRay(mousePos);
            float cameraR;
            var lookPoint = new Vector3(0, 0, 0);
            // If the ray misses the plane, for example when parallel to it or pointing away,
            // lookPoint stays at the world origin and the turret aims there.
            if (plane.Raycast(ray, out cameraR))
            {
                lookPoint = ray.GetPoint(cameraR);
            }
            this.Model.TurretRotation = Quaternion.LookRotation(lookPoint - turretPos, Vector3.up);
        }


        public override void FishCollected(FishAIView fv, bool harpooned = false)
        {
            // Base handling runs first; the encyclopedia entry, the worth event and the small-fish
            // stat follow in that order.
            base.FishCollected(fv, harpooned);
            Encyclopedia.Instance.AddEntry(fv.EncyclopediaFish, harpooned);
            this.Model.FishCollected(fv.FishWorth);
            if (fv.ActorType == ActorType.SmallFish)
            {
                GameView.Instance.StatManager.Inventory.GetStatData("SMALLFISH_COLLECTED", true).Increment(1);
            }
        }

        public void WhaleCollected(MinkWhaleController fv, bool harpooned = false)
        {
            Encyclopedia.Instance.AddEntry(fv.EncyclopediaWhale, harpooned);
            // Whales skip the base pickup handling and the small-fish stat and only record the
            // entry and raise the worth event.
            this.Model.FishCollected(fv.FishModel.GetValue());
        }

        public override void PortalEnter()
        {
            this.Model.PortalEnter();
        }

        public void HealthIsSafe()
        {
            this.Model.HealthIsSafe();
        }

        public bool ChangeWeapon()
        {
            // Flips the weapon choice and returns the new state, true meaning the alternate
            // weapon.
            this.Model.UsingAlternateWeapon = !this.Model.UsingAlternateWeapon;

            return this.Model.UsingAlternateWeapon;
        }

        public void HealthIsLow()
        {
            this.Model.HealthIsLow();
        }

        public override void GotAttackedBy(ISkyActorView sav, float dmg, Rigidbody rigidbody, bool overrideInvulnerability = false)
        {
            // Returns before the base call, so no damage or invulnerability handling happens at
            // all.
            if (GameView.Instance.InvincibleCheat)
            {
                return;
            }
            base.GotAttackedBy(sav, dmg, rigidbody, overrideInvulnerability);
        }
        
        public override void OnCollision(Collision collision, Rigidbody rigidbody, bool isHooked)
        {
            if (GameView.Instance.InvincibleCheat)
            {
                return;
            }
            base.OnCollision(collision, rigidbody, isHooked);
        }
    }
}

/*
 * Serves as the base for spawners. Spawn instantiates a prefab and can refuse points that fall
 * inside a padded camera viewport. SpawnFromAbove and SpawnFromBelow instantiate half a level
 * interval above or below the requested point and attach the matching fly-in animation. Each
 * successful spawn is stored in spawnedObject, which holds only the latest one.
 */
using UnityEngine;

namespace Evdarel {
    public class Spawner : MonoListener
    {
        public GameObject spawnedObject
        {
            get;
            set;
        }

        protected bool IsVisible(Vector3 pos)
        {
            bool visible = false;
            // Uses Camera.main, or the first listed camera when there is none.
            Camera cam = Camera.main ?? Camera.allCameras[0];
            Vector3 v = cam.WorldToViewportPoint(pos);
            // The viewport is padded by 0.2 on each side, so a point at x = 1.1, just past the
            // right edge, still counts as visible.
            if( v.x > -0.2f && v.x < 1.2f && v.y > -0.2f && v.y < 1.2f )
                visible = true;
            return visible;
        }

        protected virtual Transform Spawn(Vector3 pos, Transform prefab, Quaternion rot, bool checkForVisible, bool parentToLevel = true)
        {
            if(checkForVisible)
            {
                // A rejected spawn returns null and leaves spawnedObject unchanged.
                if(IsVisible(pos)) 
                    return null;
            }
            Transform obj = Instantiate(prefab, pos, rot);
            spawnedObject = obj.gameObject;
            return obj;
        }

        protected virtual Transform SpawnFromAbove(Vector3 pos, Transform prefab, Quaternion rot)
        {   
            Vector3 newPos = pos + new Vector3(0, PlayerSettings.Level_Y_Interval / 2, 0 );
            Transform obj = Instantiate(prefab, newPos, rot);
            spawnedObject = obj.gameObject;
            // AddComponent runs the animation's Awake at once, which reads this raised position
            // and sets the requested point as the destination.
            obj.gameObject.AddComponent<AboveSpawnAnimation>();
            return obj;
        }

        protected virtual Transform SpawnFromBelow(Vector3 pos, Transform prefab, Quaternion rot)
        {   
            Vector3 newPos = pos - new Vector3(0, PlayerSettings.Level_Y_Interval / 2, 0 );
            Transform obj = Instantiate(prefab, newPos, rot);
            spawnedObject = obj.gameObject;
            obj.gameObject.AddComponent<BelowSpawnAnimation>();
            return obj;
        }
    }
}

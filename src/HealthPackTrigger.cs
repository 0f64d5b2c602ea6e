/*
 * Marks a tree as holding a health pack and throws a pickup out when the player touches it. The
 * manager enables the chosen triggers and calls Ini, which puts a gold material on every child of
 * TargetTree's parent and shows a glow. The first Player entry then hides these and starts a
 * coroutine that spawns a health pickup and flies it along an eased arc to a point near the tree.
 * End-of-run game states restore the materials and reset the trigger for reuse.
 */
using System.Collections;
using Evdarel;
using Evdarel.Items;
using static Evdarel.Items.Loot;
using CydaNix.Util;
using UnityEngine;
using Utils;
using Utils.Helpers;

public class HealthPackTrigger : MonoBehaviour
{

    private Material originalMaterial;
    public Material GoldMaterial;
    public GameObject glowEffect;

    private bool healthPackSpawned;
    public int goldMaterialArrayPosition = 1;
    public GameObject TargetTree;
    private GameObject spawned;

    private GameObject glow;

    private Transform lodParent;

    private int myLayer;


    // Use this for initialization
    private void Start()
    {
        GameModel.AddOnGameStateChanged(OnGameStateChanged);
        // This Start needs a Level parent and needs the manager's Instance to have been set in its
        // Awake.
        myLayer = GetComponentInParent<Level>().LvlIndex;
        // Layer 2 is Unity's built-in Ignore Raycast layer.
        gameObject.layer = 2;
        HealthPackTriggerManager.Instance.RegisterHealthPack(this, myLayer);
    }

    public void OnGameStateChanged(object sender, EventArgs<GameModel.State> e)
    {
        switch (e.Value)
        {

            case GameModel.State.LEVEL_RISE:
                // Hides the glow once the player rises past this trigger's layer, for example
                // current layer 4 above a trigger on layer 3.
                if (GameView.Instance.LevelView.CurrentLayer > myLayer && glow != null)
                {
                    glow.SetActive(false);
                }
                break;
            case GameModel.State.GAME_OVER:
            case GameModel.State.GAME_WON:
            case GameModel.State.RETURN_HOME:
            case GameModel.State.CRASH_HOME:
                if (glow != null)
                {
                    glow.SetActive(false);
                }
                if (lodParent != null)
                {
                    for (int i = 0; i < lodParent.childCount; i++)
                    {
                        unsetMaterials(lodParent.GetChild(i).gameObject);
                    }
                }
                healthPackSpawned = false;
                // Restores the enabled state that the manager may have cleared.
                enabled = true;
                break;
        }

    }


    public void Ini()
    {

        // Every child of TargetTree's parent gets the gold material, which covers the tree and its
        // siblings.
        lodParent = TargetTree.transform.parent;
        for (int i = 0; i < lodParent.childCount; i++)
        {
            setMaterials(lodParent.GetChild(i).gameObject);
        }

        // The glow is created only once and reused across runs.
        if (glow == null)
        {
            glow = Instantiate(glowEffect, transform.position, Quaternion.identity);
            glow.transform.SetParent(this.transform);
        }
        glow.SetActive(true);
    }


    private void setMaterials(GameObject target)
    {
        // The materials array is a copy, so the changed array has to be assigned back to take
        // effect.
        var mats = target.GetComponent<MeshRenderer>().materials;

        // One field holds the replaced material for all children, so unsetMaterials writes back
        // the value from the last child that was set.
        originalMaterial = mats[goldMaterialArrayPosition] != null
            ? mats[goldMaterialArrayPosition]
            : GoldMaterial;
        mats[goldMaterialArrayPosition] = GoldMaterial;
        target.GetComponent<MeshRenderer>().materials = mats;
    }


    void OnTriggerEnter(Collider col)
    {
        // Unity still sends trigger callbacks to disabled components, so the enabled flag has to
        // be checked by hand.
        if (!enabled)
            return;

        if (col.gameObject.CompareTag("Player") && !healthPackSpawned)
        {
            SpawnHealthPack(col.gameObject);
            if (lodParent != null)
            {
                for (int i = 0; i < lodParent.childCount; i++)
                {
                    unsetMaterials(lodParent.GetChild(i).gameObject);
                }
            }

            if (glow != null)
            {
                glow.SetActive(false);
            }


        }
    }

    private void unsetMaterials(GameObject target)
    {
        var mats = target.GetComponent<MeshRenderer>().materials;
        mats[goldMaterialArrayPosition] = originalMaterial;
        target.GetComponent<MeshRenderer>().materials = mats;
    }


    private Vector3 getDir(GameObject other)
    {
        Vector3 dir = Vector3.zero;
        if (!HealthPackTriggerManager.Instance.ThrowIntoFlyDir)
        {
            Vector2 rndDir;
            // The random heading goes into x and z with y = 0, which keeps the throw horizontal.
            VectorHelper.PolarToCartesian(1, RealRandom.Next(0, 360), out rndDir);
            dir.x = rndDir.x;
            dir.y = 0;
            dir.z = rndDir.y;
        }
        else
        {
            dir = other.transform.forward;
        }

        return dir.normalized;
    }

    private void SpawnHealthPack(GameObject other)
    {
        // Set before the delayed throw so that further entries during the wait spawn nothing.
        healthPackSpawned = true;
        Vector3 dir = getDir(other);
        float distance = RealRandom.Next(HealthPackTriggerManager.Instance.MinDistance,
            HealthPackTriggerManager.Instance.MaxDistance);
        StartCoroutine(ParableShotRoutine(HealthPackTriggerManager.Instance.ParableFlyDuration, distance, dir));
    }


    private void OnDestroy()
    {
        if (TargetTree != null)
        {
            var mats = TargetTree.GetComponent<MeshRenderer>().materials;
            mats[goldMaterialArrayPosition] = originalMaterial;
        }
        GameModel.RemoveOnGameStateChanged(OnGameStateChanged);
    }

    private void OnDisable()
    {
        if (glow != null)
        {
            glow.SetActive(false);
        }
    }

    private IEnumerator ParableShotRoutine(float duration, float distance, Vector3 dir)
    {


        yield return new WaitForSeconds(HealthPackTriggerManager.Instance.WaitBeforeThrow);

        var spawnPos = transform.position;
        spawnPos.y += 5;
        spawned = Instantiate(ItemManagerView.Instance.HealthPrefab.gameObject, spawnPos, Quaternion.identity);
        spawned.GetComponent<PickupView>().SetupLoot(LootType.HEALTH, "HEALTH");
        // The pickup's collider stays off during the flight and is turned back on at landing.
        spawned.GetComponent<Collider>().enabled = false;
        Vector3 targetPos = transform.position + distance * dir;
        float totalTime = 0;
        // totalTime grows after the yield, so the first frame uses a lerp of 0; at 0.5 s of a 1 s
        // flight the lerp is 0.5 before easing.
        while (totalTime < duration)
        {

            if (spawned == null)
            {
                break;
            }

            float lerp = Mathf.InverseLerp(0, duration, totalTime);
            float evalLerp = Ease.GetEase(HealthPackTriggerManager.Instance.ThrowEasing, lerp, 0f, 1f);
            float parableEval = Ease.GetEase(HealthPackTriggerManager.Instance.Parable, lerp, 0f, 1f);
            Vector3 newPos = Vector3.Lerp(spawnPos, targetPos, evalLerp);
            // Height is set apart from the horizontal path, running from the trigger's y up to
            // HeightOffset above it along the Parable easing.
            newPos.y = Mathf.Lerp(transform.position.y, transform.position.y + HealthPackTriggerManager.Instance.HeightOffset, parableEval);
            spawned.transform.position = newPos;
            yield return null;
            totalTime += Time.deltaTime;
        }

        spawned.GetComponent<Collider>().enabled = true;
        // Snaps the pickup to the target, since the lerp on the last frame stays below 1.
        spawned.transform.position = targetPos;
    }
}

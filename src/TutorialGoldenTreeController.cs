/*
 * Swaps one material slot of the tree's renderer between the gold material and the original one,
 * toggling the glow object and the isGold flag read by the collider triggers; setToNormal also
 * spawns a GoodAction particle.
 */
using Evdarel;
using UnityEngine;

public class TutorialGoldenTreeController : MonoBehaviour
{
    public Material originalMaterial;
    public Material goldMaterial;
    public GameObject myGlow;
    public bool isGold;
    public int goldMaterialArrayPosition = 1;
    
    public void setToGold()
    {
        isGold = true;
        // Renderer.materials returns a copy of the array, so the edited array is assigned back for
        // the slot change to take effect.
        Material[] treeMaterials = gameObject.GetComponent<Renderer>().materials;
        treeMaterials[goldMaterialArrayPosition] = goldMaterial;
        gameObject.GetComponent<Renderer>().materials = treeMaterials;
        myGlow.SetActive(true);
    }

    public void setToNormal()
    {
        isGold = false;
        Material[] treeMaterials = gameObject.GetComponent<Renderer>().materials;
        treeMaterials[goldMaterialArrayPosition] = originalMaterial;
        gameObject.GetComponent<Renderer>().materials = treeMaterials;
        myGlow.SetActive(false);
        ParticleSpawner.Instance.RequestParticle(ParticleSpawner.ParticleType.GoodAction, transform.position, null);
    }
}

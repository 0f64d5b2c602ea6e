/*
 * Animates a crossbow's charge by sliding its holder and puller along local z, and stretches two
 * line renderers from the holder's first child to each renderer's own position, shifted by the
 * owner's horizontal offset from the turret.
 */
using Evdarel;
using UnityEngine;

public class CrossBowVisual : MonoBehaviour {
    [Header("CrossBow Part")]
    public LineRenderer LR_L;
    public LineRenderer LR_R;
    public Transform RazorHolder;
    public Transform RazorPuller;
    private float _pullStart = 0.7f;
    private float _pullEnd;
    private Vector3 offset;
    public void UpdateChargeVisual(float l) {
        // Charge 0 puts both parts at z 0.7 and charge 1 at _pullEnd. With _pullEnd at its default
        // 0, charge 0.5 gives 0.35.
        float m = Mathf.Lerp(_pullStart, _pullEnd, l);
        RazorPuller.transform.localPosition = new Vector3(0, 0, m);
        RazorHolder.transform.localPosition = new Vector3(0, 0, m);
    }
    public void UpdateLineRenderers(GameObject turret, ISkyActorView owner) {
        offset = owner.myTransform.position - turret.transform.position;
        // Dropping y keeps only the horizontal offset, so the lines shift sideways but not
        // vertically.
        offset.y = 0;
        LR_L.SetPosition(0, RazorHolder.GetChild(0).gameObject.transform.position + offset);
        LR_L.SetPosition(1, LR_L.gameObject.transform.position + offset);
        LR_R.SetPosition(0, RazorHolder.GetChild(0).gameObject.transform.position + offset);
        LR_R.SetPosition(1, LR_R.gameObject.transform.position + offset);
    }
}

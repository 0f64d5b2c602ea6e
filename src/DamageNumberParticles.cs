/*
 * Shows damage as digit particles: ps holds one particle system per digit, two-digit values emit
 * both digits side by side along the camera's right axis, and other values fall back to chip
 * particles. Whether anything is shown comes from the "damageinfo" player pref. The first instance
 * to wake becomes the static Instance.
 */
using Evdarel;
using AbstractPlayerPrefs = Evdarel.AbstractPlayerPrefs;
using Evdarel.SaveSystem;
using UnityEngine;

public class DamageNumberParticles : MonoBehaviour
{
    public static DamageNumberParticles Instance;
    [SerializeField] private bool showDamageParticles = false;
    [SerializeField] private ParticleSystem chipDamage;
    [SerializeField] private ParticleSystem[] ps;

    [Header("Damage System Configuration")]
    [SerializeField] private Gradient ColorGradience;
    [SerializeField] private float particleSize = 3;
    [SerializeField] private float FullColorMaxDamage = 20;

    [Header("MicroMission Configuration")]

    [SerializeField] private Gradient ColorGradienceMicroMission;

    private Transform mainCam;

    public void ShowDamageParticles(bool show)
    {
        showDamageParticles = show;
    }

    private void Awake()
    {
        // Only the first instance is kept as Instance; later ones do not replace it.
        if (Instance == null)
            Instance = this;

        bool showParticles = AbstractPlayerPrefs.SingletonPlayerPrefs.Instance.GetString("damageinfo", "on") == "on";
        ShowDamageParticles(showParticles);
        mainCam = Camera.main.transform;
    }

    public void Spawn(float damage, Vector3 pos, Vector3 vel)
    {
        if (!showDamageParticles)
            return;
        // Example: 9.6 rounds to 10 and takes the two-digit path.
        int number = Mathf.RoundToInt(damage);
        // Damage below 1 is forced to -1, so it goes to the chip path.
        if (damage < 1)
            number = -1;

        // The colour saturates at FullColorMaxDamage. With the default 20, damage 10 samples the
        // gradient at 0.5.
        Color color = ColorGradience.Evaluate(Mathf.InverseLerp(0, FullColorMaxDamage, damage));

        if (number > 9 && number < 100)
        {
            // Example: 47 gives digits 4 and 7, emitted at -particleSize and +particleSize. doEmit
            // halves these, so with the default 3 they are 1.5 units left and right.
            int firstDigit = int.Parse(number.ToString().Substring(0, 1));
            int secondDigit = int.Parse(number.ToString().Substring(1, 1));
            doEmit(ps[firstDigit], pos, firstDigit, vel, -particleSize, color);
            doEmit(ps[secondDigit], pos, secondDigit, vel, particleSize, color);
        }
        else if (number >= 1 && number < 100)
        {
            doEmit(ps[number], pos, damage, vel, 0, color);
        }
        else
        {
            // Handles values below 1 and values of 100 or more.
            doChipEmit(chipDamage, pos, damage, vel);
        }
    }

    private void doEmit(ParticleSystem _ps, Vector3 pos, float damage, Vector3 vel, float xOffset, Color col)
    {
        Vector3 offsetVector = mainCam.right * xOffset * 0.5f;
        ParticleSystem.EmitParams param = new ParticleSystem.EmitParams();
        param.position = pos + offsetVector;
        // Rises at 3 units per second and moves 5 units against the hit direction. A zero vel
        // normalises to zero, which leaves only the upward part.
        param.velocity = Vector3.up * 3 + -5 * vel.normalized;
        param.startSize = particleSize;
        param.startColor = col;
        _ps.Emit(param, 1);
    }

    private void doChipEmit(ParticleSystem _ps, Vector3 pos, float damage, Vector3 vel)
    {

        ParticleSystem.EmitParams param = new ParticleSystem.EmitParams();
        param.position = pos;
        param.velocity = Vector3.up * 3 + -5 * vel.normalized;
        param.startSize = particleSize;
        // The count is damage times 10, rounded. Damage 0.34 emits 3 particles, and 150 emits
        // 1500.
        _ps.Emit(param, Mathf.RoundToInt(damage * 10));
    }

    /// <summary>
    /// Picks the colour from number relative to maxNumber on the micro-mission gradient. Values
    /// that are not two-digit index ps directly.
    /// </summary>
    public void ShowNumber(int number, int maxNumber, Vector3 pos, Vector3 vel)
    {
        Color col = ColorGradienceMicroMission.Evaluate(Mathf.InverseLerp(0, maxNumber, number));
        if (number > 9 && number < 100)
        {
            int firstDigit = int.Parse(number.ToString().Substring(0, 1));
            int secondDigit = int.Parse(number.ToString().Substring(1, 1));
            doEmit(ps[firstDigit], pos, firstDigit, vel, -particleSize, col);
            doEmit(ps[secondDigit], pos, secondDigit, vel, particleSize, col);
        }
        else
        {
            doEmit(ps[number], pos, number, vel, 0, col);
        }
    }
}

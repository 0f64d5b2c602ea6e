/*
 * Each frame sets a uniform local scale of sin(time × scaleSpeed + offset) × amplitude. With
 * keepSinusPositive, the absolute value is used, so scale bounces instead of going negative.
 */
using UnityEngine;

public class SinusScale : MonoBehaviour
{
    [SerializeField]
    private float scaleSpeed;

    [SerializeField]
    private float sinusAmplitude;
    [SerializeField]
    private bool keepSinusPositive;
    [Range(0,1)]
    [SerializeField]
    private float offset;
    float currSin;

    void Update()
    {
        currSin = Mathf.Sin(Time.time * scaleSpeed + offset) * sinusAmplitude;
        if (keepSinusPositive)
            currSin = Mathf.Abs(currSin);
        transform.localScale = new Vector3(currSin, currSin, currSin);
    }
}

using UnityEngine;

namespace Evdarel.Cloudicles.CloudColors
{
    // A table of cloud colours: picked at random per particle, or read along the cloud's height.
    [CreateAssetMenu(fileName = "Color LUT", menuName = "☼ Evdarel/Cloudicles/Color LUT")]
    public class ColorLUT : ScriptableObject
    {
        [SerializeField] private Color[] _colors = { Color.white };

        public Color GetRandomColor()
        {
            return _colors[Random.Range(0, _colors.Length)];
        }

        // t from 0 to 1 runs from the first colour to the last, blending between neighbours.
        public Color GetInterpolatedColor(float t)
        {
            float position = Mathf.Clamp01(t) * (_colors.Length - 1);
            int index = Mathf.Min((int)position, _colors.Length - 2);
            if (index < 0) return _colors[0];
            return Color.Lerp(_colors[index], _colors[index + 1], position - index);
        }
    }
}

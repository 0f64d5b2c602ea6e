/*
 * Attributes that a post-processing settings field can carry. Each one keeps its constructor
 * argument in a readonly field, except TrackballGroupAttribute, which carries no data.
 */
namespace UnityEngine.PostProcessing
{
    public sealed class GetSetAttribute : PropertyAttribute
    {
        public readonly string name;
        /// <summary>
        /// Unlike name, this is writable after the attribute is built and defaults to false.
        /// </summary>
        public bool dirty;

        public GetSetAttribute(string name)
        {
            this.name = name;
        }
    }

    public sealed class MinAttribute : PropertyAttribute
    {
        public readonly float min;

        public MinAttribute(float min)
        {
            this.min = min;
        }
    }

    public sealed class TrackballAttribute : PropertyAttribute
    {
        public readonly string method;

        public TrackballAttribute(string method)
        {
            this.method = method;
        }
    }

    public sealed class TrackballGroupAttribute : PropertyAttribute {}
}

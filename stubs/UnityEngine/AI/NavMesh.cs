// Stand-in for Unity's NavMesh, NavMeshHit and NavMeshPath (engine stand-in): no navigation mesh
// is baked here, so the queries answer as over an empty NavMesh.
namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position { get; internal set; }
        public bool hit { get; internal set; }
    }

    public sealed class NavMeshPath
    {
        public Vector3[] corners { get; internal set; } = new Vector3[0];
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        static bool Miss(Vector3 at, out NavMeshHit hit)
        {
            hit = new NavMeshHit { position = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity) };
            return false;
        }

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask) => Miss(sourcePosition, out hit);
        public static bool FindClosestEdge(Vector3 sourcePosition, out NavMeshHit hit, int areaMask) => Miss(sourcePosition, out hit);

        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.corners = new Vector3[0];
            return false;
        }
    }
}

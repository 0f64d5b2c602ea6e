/*
 * Strips one side of the attached mesh at random when Space is pressed. RemoveWing picks a side,
 * and the chosen method rebuilds the triangle list, keeping only triangles that lie wholly on the
 * other side of local x = 0. Awake must run first, since both methods edit the mesh cached there.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// CLASS WingSideMeshModifier
/// 
/// Destroys one of the zeppelin mesh wings.
/// </summary>
public class WingSideMeshModifier : MonoBehaviour{

    MeshRenderer MR;
    MeshFilter MF;
    Mesh mesh;

    // Use this for initialization
    void Awake (){

        MR = gameObject.GetComponent<MeshRenderer>();
        MF = gameObject.GetComponent<MeshFilter>();
        mesh = MF.mesh;
    }

    void Update (){
        if (Input.GetKeyDown(KeyCode.Space))
        {
            RemoveWing();
        }
    }

    public void RemoveWing ()
    {
        // The integer overload excludes the upper bound, so this yields 0 or 1, giving each side
        // an even chance.
        int chance = Random.Range(0, 2);

        if (chance == 0)
        {
            removeLeftWing();
        }
        else
        {
            removeRightWing();
        }
    }

    void removeRightWing ()
    {

        List<Vector3> vertices = new List<Vector3>(mesh.vertices);
        List<int> triangles = new List<int>();

        // Indices come in groups of three, one triangle per step.
        for (int i = 0; i < mesh.triangles.Length; i += 3)
        {
            var t = mesh.triangles[i];
            var t1 = mesh.triangles[i + 1];
            var t2 = mesh.triangles[i + 2];

            // Drops triangles with a vertex at positive local x; vertices at exactly x == 0 are
            // kept by both sides.
            if (mesh.vertices[t].x > 0.0f || mesh.vertices[t1].x > 0.0f || mesh.vertices[t2].x > 0.0f) continue;

            triangles.Add(t);
            triangles.Add(t1);
            triangles.Add(t2);
        }

        // Only triangles are filtered, so dropped vertices stay in the mesh, undrawn; removing
        // both sides leaves only triangles lying exactly on x = 0.
        mesh.triangles = triangles.ToArray();
        mesh.vertices = vertices.ToArray();
        MF.mesh = mesh;
    }


    void removeLeftWing ()
    {
        List<Vector3> vertices = new List<Vector3>(mesh.vertices);
        List<int> triangles = new List<int>();

        for (int i = 0; i < mesh.triangles.Length; i += 3)
        {
            var t = mesh.triangles[i];
            var t1 = mesh.triangles[i + 1];
            var t2 = mesh.triangles[i + 2];

            // Drops triangles with a vertex at negative local x.
            if (mesh.vertices[t].x < 0.0f || mesh.vertices[t1].x < 0.0f || mesh.vertices[t2].x < 0.0f) continue;

            triangles.Add(t);
            triangles.Add(t1);
            triangles.Add(t2);
        }

        mesh.triangles = triangles.ToArray();
        mesh.vertices = vertices.ToArray();
        MF.mesh = mesh;
    }
}

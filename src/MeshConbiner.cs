/*
 * From the context menu, merges the shared meshes of all source filters into one new mesh, baking
 * in each filter's world transform, and assigns the result to the target filter.
 */
using System.Collections.Generic;
using UnityEngine;

public class MeshConbiner : MonoBehaviour
{
    [SerializeField] List<MeshFilter> sourceMeshFilters;
    [SerializeField] MeshFilter targetMeshFilter;

    [ContextMenu("Combine Meshes")]
    void CombineMeshes()
    {
        CombineInstance[] combineInstances = new CombineInstance[sourceMeshFilters.Count];

        for (int i = 0; i < sourceMeshFilters.Count; i++)
        {
            combineInstances[i].mesh = sourceMeshFilters[i].sharedMesh;
            // Vertices come out in world space, so the target's own transform is applied on top of
            // them.
            combineInstances[i].transform = sourceMeshFilters[i].transform.localToWorldMatrix;
        }

        Mesh combinedMesh = new Mesh();
        combinedMesh.CombineMeshes(combineInstances);

        targetMeshFilter.mesh = combinedMesh;
    }
}

/*
 * Merges the meshes of all child objects into this object's mesh and collider when it starts, then
 * turns the children off.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))] 
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshCollider))]
public class MeshCombine : MonoBehaviour {

	void Start () {
		MeshFilter[] meshFilters = GetComponentsInChildren<MeshFilter>();
		CombineInstance[] combine = new CombineInstance[meshFilters.Length];

		for(int i=0;i<meshFilters.Length;i++){
			combine[i].mesh = meshFilters[i].sharedMesh;
			combine[i].transform = meshFilters[i].transform.localToWorldMatrix;
			// GetComponentsInChildren includes this object's own filter, so this object is
			// deactivated too and switched back on at the end.
			meshFilters[i].gameObject.active = false;
		}

		transform.GetComponent<MeshFilter>().mesh.CombineMeshes(combine);
        // Clearing the collider's mesh first makes it rebuild from the combined mesh.
        transform.GetComponent<MeshCollider>().sharedMesh = null;
        transform.GetComponent<MeshCollider>().sharedMesh = transform.GetComponent<MeshFilter>().mesh;
    	transform.gameObject.active = true;
	}
}

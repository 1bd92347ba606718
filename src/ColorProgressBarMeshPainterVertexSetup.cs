using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
public class ColorProgressBarMeshPainterVertexSetup : MonoBehaviour
{
	MeshFilter meshFilter;
	public MeshFilter MeshFilter
	{
		get
		{
			if (meshFilter == null)
			{
				meshFilter = GetComponent<MeshFilter>();
			}
			return meshFilter;
		}
	}
	public List<float> vertexProgresses = new List<float>();

	void Awake()
	{
		// This should not be added at runtime but in editor.
		Destroy(this);
	}

	void OnDrawGizmosSelected()
	{
		// Vertex count has changed in MeshFilter, either change it
		// manually or call this method after more vertices were added
		// to the mesh.
		while (vertexProgresses.Count < MeshFilter.sharedMesh.vertexCount)
		{
			// Progress for vertex i is i / (vertexCount - 1), so with 5 vertices the values run 0,
			// 0.25, 0.5, 0.75, 1. Existing entries are kept, only new indices are appended.
			vertexProgresses.Add(vertexProgresses.Count / (MeshFilter.sharedMesh.vertexCount - 1.0f));
		}

		// Surplus entries are trimmed from the end so the list length always matches the mesh
		// vertex count.
		while(vertexProgresses.Count > MeshFilter.sharedMesh.vertexCount)
		{
			vertexProgresses.RemoveAt(vertexProgresses.Count - 1);
		}
	}
}

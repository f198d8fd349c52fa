/*
 * Adds a renderer and a mesh filter at Start, then fills the mesh with a unit square lying in the
 * XY plane.
 */
using UnityEngine;


public class MeshTest : MonoBehaviour
{

	private MeshRenderer m_MeshRenderer;
	private Mesh m_Mesh;
	private Vector3[] m_Verts = {Vector3.zero, Vector3.right, new Vector3(1, 1, 0), Vector3.up};
	/// <summary>
	/// The triangles (0,1,2) and (0,2,3) split the square along its diagonal from the origin to
	/// (1,1).
	/// </summary>
	private	int[] m_Triangles = { 0, 1, 2, 0, 2, 3 };

	// Use this for initialization
	void Start () {
		m_MeshRenderer = gameObject.AddComponent<MeshRenderer>();
		var meshFilter = gameObject.AddComponent<MeshFilter>();
		m_Mesh = meshFilter.mesh;

		m_Mesh.Clear();
		m_Mesh.vertices = m_Verts;
		m_Mesh.triangles = m_Triangles;
		m_Mesh.RecalculateBounds();
	}
	
	// Update is called once per frame
	void Update () {
	}
}

// Stand-in for Vectrosity's VectorLine (namespace Vectrosity): a line keeps the points array it is
// given (the caller's own array, so writes to it show in points2), its draw range and end cap.
// Nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
	public enum LineType { Continuous }
	public enum Joins { Weld }
	public enum EndCap { Mirror }

	public class VectorLine
	{
		// End caps registered by name (SetEndCap).
		static readonly HashSet<string> s_EndCaps = new HashSet<string>();

		public Vector2[] points2;
		public int minDrawIndex;
		public int maxDrawIndex;
		public int drawEnd;

		string m_EndCap;
		public string endCap
		{
			get { return m_EndCap; }
			set
			{
				if (!string.IsNullOrEmpty(value) && !s_EndCaps.Contains(value))
				{
					Debug.LogError("VectorLine: no end cap " + value);
					return;
				}
				m_EndCap = value;
			}
		}

		public VectorLine(string lineName, Vector2[] linePoints, Material lineMaterial, float width, LineType type, Joins joinType)
		{
			points2 = linePoints;
			maxDrawIndex = linePoints.Length - 1;
		}

		public void ZeroPoints()
		{
			System.Array.Clear(points2, 0, points2.Length);
		}

		// Nothing is drawn.
		public void Draw()
		{
		}

		public static void Destroy(ref VectorLine line)
		{
			line = null;
		}

		public static void SetEndCap(string capName, EndCap type, Material capMaterial, params Texture2D[] textures)
		{
			s_EndCaps.Add(capName);
		}

		public static void RemoveEndCap(string capName)
		{
			s_EndCaps.Remove(capName);
		}
	}
}

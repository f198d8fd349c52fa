using UnityEngine;
using System;
using System.Collections.Generic;
using Vectrosity;


/// <summary>
/// Records finger strokes into one scratch line, then copies each finished stroke into its own
/// VectorLine held in the current group.
/// </summary>
public class DrawVectorLine : MonoBehaviour {
	
	static string eTAG	= "DrawVectorLine";
		
	public Material lineMaterial;
	public int maxPoints = 1000;
	public float lineWidth = 4.0f;
	public int minPixelMove = 5;	// How many pixels you have to move before a new point is added to the line
	public bool useEndCap;
	public Texture2D capTex;
	public Material capMaterial;

	Vector2[] linePoints;
	VectorLine line;
	int lineIndex;
	Vector2 previousPosition;
	int sqrMinPixelMove;
	bool canDraw;
	Vector2 previousVec;

	private List<VectorLine> currentLines = null;
	private List<List<VectorLine>> lineGroupList = null;

	private int m_nTouchStatus;
	private Vector2 m_TouchPos;

	private bool m_bUpdated;
	private bool m_bDrawEnabled;
	
	//-----------------------------------------------------------------------------
	//	メソッド

	public bool drawEnable
	{
		get
		{
			return m_bDrawEnabled;
		}
		set
		{
			m_bDrawEnabled = value;
		}
	}

	void Start () 
	{
		lineGroupList = new List<List<VectorLine>>();

		if (useEndCap)
		{
			VectorLine.SetEndCap ("cap", EndCap.Mirror, capMaterial, capTex);
			// The end cap and the line share a material, so the line material is replaced here.
			lineMaterial = capMaterial; // The line and cap objects need to share the same material
		}
		// Squared once so the per-move distance test can compare against sqrMagnitude without a
		// square root, e.g. 5 pixels gives 25.
		sqrMinPixelMove = minPixelMove*minPixelMove;
	}
	
	void OnDestroy()
	{
		if (useEndCap)
		{
			VectorLine.RemoveEndCap ("cap");
		}

		if (line != null)
		{
			VectorLine.Destroy(ref line);
			line = null;
		}
	}
	
	void Update()
	{
		if (m_bUpdated)
		{
			UpdateTouch(m_nTouchStatus, m_TouchPos);
			m_bUpdated = false;
		}
	}

	/// <summary>
	/// Input is only buffered here and applied on the next Update; when drawing is disabled any
	/// pending input is dropped.
	/// </summary>
	public void UpdateManualy(int p_nTouchStatus, Vector2 p_TouchPos)
	{
		if (m_bDrawEnabled)
		{
			m_nTouchStatus = p_nTouchStatus;
			m_TouchPos = p_TouchPos;
			
			m_bUpdated = true;
		}
		else
		{
			m_bUpdated = false;
		}
	}
	
	/// <summary>
	/// Status 1 starts a stroke, 0 continues it, -1 ends it; other values are ignored.
	/// </summary>
	void UpdateTouch(int p_nTouchStatus, Vector2 p_TouchPos) 
	{
		// Begin drawing a line when the mouse is first clicked down
		if (p_nTouchStatus == 1) 
		{
			Line_Start(p_TouchPos);
		}
		// When the mouse is down and has moved far enough, allow the current line to continue drawing if there's enough space left
		else if (p_nTouchStatus == 0) {
			if ((p_TouchPos - previousPosition).sqrMagnitude > sqrMinPixelMove && canDraw) {
				Vector2 vec = p_TouchPos - previousPosition;
				vec.Normalize();
				if (lineIndex <= 1) 
				{	// Always have at least two points in a line to avoid errors
					Line_PointAdd(p_TouchPos);
				}
				else 
				{		
					// Find the angle between the new vector and the last one. If it's too great, start another line to avoid weird lines
					float angle = Vector2.Dot(vec, previousVec);
					// Both vectors are normalized, so the dot product is the cosine; below 0.75
					// (about 41 degrees) the stroke is split at the previous point.
					if (angle < 0.75f)
					{ 
						Line_End ();
						Line_Start(previousPosition);
					}
					else 
					{
						Line_PointAdd(p_TouchPos);
					}
				}
				// Stored even when the line was restarted, so the next turn is measured from this
				// direction.
				previousVec = vec;
			}
		}
		// When the mouse is up, the line is completed (if one was ever started)
		else if (p_nTouchStatus == -1 && line != null)
		{
			Line_End();
		}
	}
	
	void Line_Start(Vector2 touchPos) 
	{
		// The scratch line and its point buffer are allocated once and reused for every stroke.
		if (line == null)
		{
			linePoints = new Vector2[maxPoints];
			line = new VectorLine("DrawnLine", linePoints, lineMaterial, lineWidth, LineType.Continuous, Joins.Weld);
			if (useEndCap)
			{
				line.endCap = "cap";
			}
		}
		line.ZeroPoints();
		line.minDrawIndex = 0;
		line.Draw();
		// Point 0 is the start; lineIndex counts the last filled slot.
		previousPosition = linePoints[0] = touchPos;
		lineIndex = 0;
		canDraw = true;
	}
	
	void Line_PointAdd(Vector2 touchPos) 
	{
		// Set the line's points
		previousPosition = linePoints[++lineIndex] = touchPos;
		
		// Draw from the last line's end point
		line.minDrawIndex = lineIndex - 1;
		line.maxDrawIndex = lineIndex;
		
		// Move the end cap's position along with the line if the endcap is being used
		if (useEndCap)
		{	// Prevent a gap by having the end cap start from the exact point the line had ended at. 
			line.drawEnd = lineIndex;
		}
		
		// Stop drawing once maxPoints is reached
		if (lineIndex >= maxPoints-1)
		{
			canDraw = false;
		}
		
		line.Draw();
	}
	
	void Line_End() 
	{
		Line_Duplicate();
		line.ZeroPoints();
		line.minDrawIndex = 0;
		line.Draw();
		lineIndex = 0;
	}
	
	private void Line_Duplicate()
	{
		// A tap with no movement gets a second point one pixel off so the copied line has at least
		// two points and stays visible.
		if (lineIndex == 0)
		{
			var pos = previousPosition;
			++pos.x;
			++pos.y;
			Line_PointAdd(pos);
		}

		// Copies only the used slots, 0 through lineIndex.
		var duplicate_point = new Vector2[lineIndex + 1];
		for (int i = 0; i < lineIndex + 1; ++i)
		{
			duplicate_point[i] = linePoints[i];
		}
		
		VectorLine duplicate_line = new VectorLine("DrawedLine", duplicate_point, lineMaterial, lineWidth, LineType.Continuous, Joins.Weld);
		if (useEndCap)
		{
			duplicate_line.endCap = "cap";
		}
		duplicate_line.minDrawIndex = 0;
		duplicate_line.maxDrawIndex = lineIndex;
		if (useEndCap)
		{	
			duplicate_line.drawEnd = lineIndex;
		}
		duplicate_line.Draw();

		// Without an open group the copy is drawn but not tracked, so RemoveAll cannot later
		// destroy it.
		if (currentLines != null)
		{
			currentLines.Add(duplicate_line);
		}
	}

	/// <summary>
	/// Closes the current group; its index in lineGroupList is the group number Scale expects.
	/// </summary>
	public void AppendCurrentGroup()
	{
		if (currentLines != null)
		{
			lineGroupList.Add(currentLines);
			currentLines = null;
		}
	}

	private void RemoveLines(List<VectorLine> a_Lines)
	{
		if (a_Lines != null)
		{
			for (int i = 0; i < a_Lines.Count; ++i)
			{
				VectorLine line = a_Lines[i];
				VectorLine.Destroy(ref line);
				line = null;
			}
			a_Lines.Clear();
		}
	}
	
	public void RemoveCurrentGroup()
	{
		RemoveLines(currentLines);
		currentLines = null;
	}

	public void RemoveAll()
	{
		RemoveCurrentGroup();

		for (int i = 0; i < lineGroupList.Count; ++i)
		{
			RemoveLines(lineGroupList[i]);
			lineGroupList[i] = null;
		}
		lineGroupList.Clear();
	}

	public void Group_Create()
	{
		currentLines = new List<VectorLine>();
	}

	/// <summary>
	/// Scales each point about the screen centre: with centre (100,100) and scale 2, point
	/// (110,100) moves to (120,100). Out-of-range group numbers are ignored.
	/// </summary>
	public void Scale(int p_nGroupNo, Vector2 p_CenterScreenPos, float p_fScale)
	{
		if(p_nGroupNo < lineGroupList.Count && p_nGroupNo >= 0)
		{
			foreach(var lines in lineGroupList[p_nGroupNo])
			{
				for (int i = 0; i < lines.points2.Length; ++i)
				{
					lines.points2[i] -= p_CenterScreenPos;
					lines.points2[i] *= p_fScale;
					lines.points2[i] += p_CenterScreenPos;
				}
				lines.Draw();
			}
		}
	}
}

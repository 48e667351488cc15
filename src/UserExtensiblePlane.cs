/*
 * Builds a flat grid of quads in the object's local XZ plane covering fieldSize, each quad showing
 * one tile of an atlas texture. Every frame HandleDragging casts the mouse onto that plane.
 * Pressing in the band just outside an edge drags that edge, or two edges at a corner, and the
 * mesh is rebuilt whenever the tile-snapped rect changes. An OnGUI window picks the atlas tile and
 * toggles random brightness, and both rebuild the mesh too. Start must run first, since it caches
 * the MeshFilter and texture that UpdateMesh and the window use.
 */
using UnityEngine;
using System;

/// <summary>
/// This demo script turns any plane into an extensible plane. It's more
/// like a test drive, but could theoretically used for things like
/// fences, Rivers, etc. But it's missing features.
/// </summary>
[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class UserExtensiblePlane : MonoBehaviour
{
	//! the size of the tile in unity units
	public Vector2  tileSize = Vector2.one;

	/// <summary>
	/// Last snapped rect built during a drag; comparing against it skips rebuilds while the snapped
	/// size stays the same.
	/// </summary>
	private Rect  m_LastRect;
	public Rect  fieldSize = new  Rect(0,0,1,1);
	/// <summary>
	/// Width of the grab band outside each edge, in the same local units as fieldSize.
	/// </summary>
	public float dragAreaSize = 1f;

	//! how many tiles there are in the texture in x/y direction
	public int xTileCount = 16;
	public int yTileCount = 16;
	//! which tile should be used
	public int tileIndex = 248;

	/// <summary>
	/// Together with m_OldFieldSize, captured on mouse press; drag offsets are applied to these
	/// values rather than accumulated frame by frame.
	/// </summary>
	private Vector2 m_RefPoint = Vector2.zero;
	/// <summary>
	/// Changed only through the GUI toggle; when on, each tile gets a grey level from 0.20 to 0.79.
	/// </summary>
	private bool randomBrightness = true;

	/// <summary>
	/// X and Y flag the min edges and XS and YS flag the max edges; they are recomputed only while
	/// the button is up, so they stay fixed for a whole drag.
	/// </summary>
	private bool  m_DragX;
	private bool  m_DragY;
	private bool  m_DragXS;
	private bool  m_DragYS;
	private bool  m_Dragging;
	private Rect  m_OldFieldSize;

	private MeshFilter m_MFilter = null;
	private Texture2D m_Texture = null;

	private bool        m_ShowWindow    =  false;
	private Rect        m_Window        =  new Rect (0, 40, 300, 300);
	
	
	// Snap the passed rect to be tile exact.
	private Rect ClampField (Rect aRect)
    {
		// Each edge rounds to the nearest tile multiple: with tileSize 1, xMin 0.4 becomes 0 and
		// xMax 2.6 becomes 3; if both edges round to the same value, the width becomes 0 and no
		// tiles are built.
		aRect.xMin = Mathf.Round(aRect.xMin / tileSize.x) * tileSize.x;
		aRect.yMin = Mathf.Round(aRect.yMin / tileSize.y) * tileSize.y;
		aRect.xMax = Mathf.Round(aRect.xMax / tileSize.x) * tileSize.x;
		aRect.yMax = Mathf.Round(aRect.yMax / tileSize.y) * tileSize.y;
		return aRect;
	}
	
	private Rect CalculateUV(int aXTile, int aYTile, int aIndex)
    {
		// Tiles are counted row by row from the bottom of UV space: with a 16 by 16 atlas, index
		// 248 gives column 8 and row 15, so the rect is (0.5, 0.9375, 0.0625, 0.0625).
		var wStep = 1.0f / aXTile;
		var hStep = 1.0f / aYTile;
		int x = aIndex % aXTile;
		int y = aIndex / aXTile;
		return new Rect(Mathf.Round (x) * wStep, Mathf.Round (y) * hStep, wStep, hStep);
	}
	private void HandleDragging()
    {
        Vector2 pos;
        // The plane passes through the pivot with the object's up axis as its normal; the hit's
        // local x and z become the 2D field position. When the ray misses, nothing below runs that
        // frame.
        Plane p = new Plane(transform.up, transform.position);
        Ray r = Camera.main.ScreenPointToRay(Input.mousePosition);
        float dist;
        if (p.Raycast(r, out dist))
        {
            Vector3 hitpoint = transform.InverseTransformPoint(r.GetPoint(dist));
            pos = new Vector2(hitpoint.x, hitpoint.z);
            if (!Input.GetMouseButton(0))
            {
                m_Dragging = false;
                // The band is the field grown by dragAreaSize on each side: with field (0,0)-(4,4)
                // and band 1, pos (-0.5, 2) sets m_DragX, while pos (-0.5, 10) sets nothing.
                var isActive = (pos.x > fieldSize.xMin - dragAreaSize) && (pos.x < fieldSize.xMax + dragAreaSize) &&
                                (pos.y > fieldSize.yMin - dragAreaSize) && (pos.y < fieldSize.yMax + dragAreaSize);

                // Near a corner, two flags are true, so both edges move together.
                m_DragX = (pos.x < fieldSize.xMin) && (pos.x > fieldSize.xMin - dragAreaSize) && isActive;
                m_DragXS = (pos.x > fieldSize.xMax) && (pos.x < fieldSize.xMax + dragAreaSize) && isActive;
                m_DragY = (pos.y < fieldSize.yMin) && (pos.y > fieldSize.yMin - dragAreaSize) && isActive;
                m_DragYS = (pos.y > fieldSize.yMax) && (pos.y < fieldSize.yMax + dragAreaSize) && isActive;
            }
            if (Input.GetMouseButtonDown(0))
            {
                // This runs while GetMouseButton is already true, so the flags from the previous
                // frame are kept.
                m_Dragging = true;
                m_RefPoint = pos;
                m_OldFieldSize = fieldSize;
            }
            if (m_Dragging)
            {
                Vector2 delta = pos - m_RefPoint;
                // Each moved edge stops one tile short of the opposite edge: with old x range
                // 0..4, tile 1 and delta 10, xMin becomes min(10, 3) = 3.
                if (m_DragX) fieldSize.xMin = Mathf.Min(m_OldFieldSize.xMin + delta.x, m_OldFieldSize.xMax - tileSize.x);
                if (m_DragY) fieldSize.yMin = Mathf.Min(m_OldFieldSize.yMin + delta.y, m_OldFieldSize.yMax - tileSize.y);
                if (m_DragXS) fieldSize.xMax = Mathf.Max(m_OldFieldSize.xMax + delta.x, m_OldFieldSize.xMin + tileSize.x);
                if (m_DragYS) fieldSize.yMax = Mathf.Max(m_OldFieldSize.yMax + delta.y, m_OldFieldSize.yMin + tileSize.y);
                // fieldSize keeps unsnapped values while dragging; only the snapped copy is built.
                var newRect = ClampField(fieldSize);
                if (m_LastRect != newRect)
                {
                    m_LastRect = newRect;
                    UpdateMesh(m_LastRect);
                }
            }
            if (Input.GetMouseButtonUp(0))
            {
                // On release, fieldSize itself is snapped, so the next drag starts from a
                // tile-exact rect.
                fieldSize = ClampField(fieldSize);
                UpdateMesh(fieldSize);
            }
        }
	}
	
	void UpdateMesh(Rect aRect)
    {
        Mesh m = m_MFilter.sharedMesh;
        if (m == null)
        {
            m = new Mesh();
            m_MFilter.sharedMesh = m;
        }

        // The mesh is cleared first, since its old triangles could index past the new vertex
        // arrays.
        m.Clear();
		// Tile counts come from the rect size: a 3 by 2 rect with unit tiles gives 24 vertices and
		// 36 indices.
		int xTiles = (Mathf.RoundToInt(aRect.width / tileSize.x));
		int yTiles = (Mathf.RoundToInt(aRect.height / tileSize.y));
		var vertices = new Vector3[xTiles * yTiles * 4];
		var uvs = new Vector2[vertices.Length];
		var colors = new Color[vertices.Length];
		var indices = new int[xTiles * yTiles * 6];
		int vi = 0, ii = 0;
		Rect wUV = CalculateUV(xTileCount, yTileCount, tileIndex);
		// The fixed seed repeats the same sequence on every rebuild, so an unchanged rect gets
		// identical shades.
		var rnd = new System.Random (1337);
		for (int x = 0; x < xTiles; x++)
        {
			for (int y = 0; y < yTiles; y++)
            {
				// Every tile has four vertices of its own, so it can carry its own colour; the
				// corners run (x,z), (x,z+1), (x+1,z+1), (x+1,z).
				vertices[vi] = new Vector3(aRect.xMin + x * tileSize.x, 0, aRect.yMin + y * tileSize.y);
				vertices[vi+1] = new Vector3(aRect.xMin + x * tileSize.x, 0, aRect.yMin + (y + 1)* tileSize.y);
				vertices[vi+2] = new Vector3(aRect.xMin + (x + 1) * tileSize.x, 0, aRect.yMin + (y + 1) * tileSize.y);
				vertices[vi+3] = new Vector3(aRect.xMin + (x + 1) * tileSize.x, 0, aRect.yMin + y * tileSize.y);
				uvs[vi] = new Vector2(wUV.xMin, wUV.yMin);
				uvs[vi+1] = new Vector2(wUV.xMin, wUV.yMax);
				uvs[vi+2] = new Vector2(wUV.xMax, wUV.yMax);
				uvs[vi+3] = new Vector2(wUV.xMax, wUV.yMin);

				float intensity = 1f;
				if (randomBrightness) {
					// The upper bound of Next is exclusive, so intensity lies between 0.20 and
					// 0.79.
					intensity *= rnd.Next (20, 80) / 100f;
				}
				colors [vi] = colors [vi + 1] = colors [vi + 2] = colors [vi + 3] = new Color (intensity, intensity, intensity, 1);

				// Both triangles run clockwise when seen from above, so the faces and recalculated
				// normals point along the object's up axis.
				indices[ii++] = vi;
				indices[ii++] = vi + 1;
				indices[ii++] = vi + 2;
				indices[ii++] = vi + 2;
				indices[ii++] = vi + 3;
				indices[ii++] = vi;
				vi += 4;
			}
        }
        m.vertices = vertices;
        m.uv = uvs;
		m.colors = colors;
        m.triangles = indices;
        m.RecalculateBounds();
        m.RecalculateNormals();
	}
	
	void Start()
    {
        m_MFilter = GetComponent<MeshFilter>();
        // fieldSize is snapped before the first build; m_Texture becomes null if the material's
        // main texture is not a Texture2D.
        fieldSize = ClampField(fieldSize);
        m_Texture = GetComponent<Renderer>().sharedMaterial.mainTexture as Texture2D;
        UpdateMesh(fieldSize);
	}
	
	void Update()
    {
        HandleDragging();
	}
	
	void OnGUI ()
    {
		// The button shows or hides the control window.
		m_ShowWindow = GUI.Toggle(new Rect(0, 0, 100, 30), m_ShowWindow, "controls", "button");
		if (m_ShowWindow)
			m_Window =  GUILayout.Window (0, m_Window, OnWindow, "controls");
	}
	
	void OnWindow (int aID)
    {
        var wEvent = Event.current;
        GUILayout.Label("FieldSize: " + fieldSize.width + "/" + fieldSize.height);
        GUILayout.Label("Tile: " + tileIndex + " (" + (tileIndex % xTileCount) + "/" + (tileIndex / xTileCount) + ")");
		randomBrightness = GUILayout.Toggle (randomBrightness, "Random Brightness", "button");
        Rect wTextureRect = GUILayoutUtility.GetRect(256, 256);
        GUI.DrawTexture(wTextureRect, m_Texture);
        int wControlId = GUIUtility.GetControlID(FocusType.Passive, wTextureRect);
        if (wEvent.button == 0 && wTextureRect.Contains(wEvent.mousePosition))
        {
            // A press on the picker claims hot control, so only drags that start on the picker
            // change the tile.
            if (wEvent.type == EventType.mouseDown) GUIUtility.hotControl = wControlId;

            Vector2 pos = wEvent.mousePosition - new Vector2(wTextureRect.x, wTextureRect.y);
            pos.x = pos.x / wTextureRect.width;
            pos.y = pos.y / wTextureRect.height;

            Debug.Log("Pos: " + pos.x+" / "+pos.y+"   "+(pos.x*16) + " / " + (pos.y*16));
            // GUI y grows downward, so 1 - pos.y flips it to match the rows from the bottom used
            // in CalculateUV. With a 16 by 16 atlas, pos (0.53, 0.03) gives column 8 and row 15,
            // which is tile 248.
            int sel_x = Mathf.Clamp(Mathf.FloorToInt(pos.x * xTileCount), 0, xTileCount - 1);
            int sel_y = Mathf.Clamp(Mathf.FloorToInt((1f - pos.y) * yTileCount), 0, yTileCount - 1);
            int sel = sel_y * xTileCount + sel_x;
            if (wEvent.isMouse && sel != tileIndex && GUIUtility.hotControl == wControlId)
            {
                tileIndex = sel;
                UpdateMesh(fieldSize);
            }
            // Draws a 128 pixel magnifier at the pointer showing a patch three tiles wide of the
            // atlas around it.
            float p = 3.0f / xTileCount;
			GUI.DrawTextureWithTexCoords(new Rect(0, 0, 128, 128) { center = wEvent.mousePosition }, m_Texture, new Rect(pos.x - p*0.5f, 1f - pos.y - p*0.5f, p, p));
        }
        // Releasing the button frees hot control for other controls.
        if (wEvent.type == EventType.mouseUp && GUIUtility.hotControl == wControlId) 
        {
            GUIUtility.hotControl = 0;
        }

        // Any changed control, such as the brightness toggle, rebuilds the mesh.
        if (GUI.changed)
            UpdateMesh(fieldSize);
        // The top 20 pixels of the window act as its drag handle.
        GUI.DragWindow(new Rect(0, 0, 10000, 20));
    }
}

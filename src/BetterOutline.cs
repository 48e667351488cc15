/*
 * Draws an outline around UI Text by copying the text's vertices eight times: four diagonal
 * offsets and four axis offsets, each tinted with effectColor. The original glyphs stay last in
 * the stream, so they draw on top. For one shader the outline copies get their second UV set
 * zeroed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu( "UI/ToJ Effects/Better Outline" )]
[RequireComponent( typeof( Text ) )]
public class BetterOutline : Shadow
{
    protected BetterOutline() { }

    /// <summary>
    /// Each ApplyShadowZeroAlloc pass makes the vertices in [start, end) the offset, tinted outline
    /// and appends untinted copies after them. Every pass therefore works on the copies the
    /// previous pass appended.
    /// </summary>
    public override void ModifyMesh( VertexHelper vh )
    {
        if( !IsActive() )
            return;

        var output = new List<UIVertex>();
        vh.GetUIVertexStream( output );

        // The original vertex count N. After all eight passes the stream holds 9N vertices: 8N
        // outline vertices first, then N text vertices.
        int neededCapacity = output.Count;

        int start = 0;
        int end = 0;

        // Only the four corners (x and y both nonzero) are kept here. The 0.707 factor, about
        // 1/√2, makes the diagonal offsets roughly as long as the axis offsets; effectDistance
        // (1,-1) gives offsets of (±0.707, ∓0.707).
        for( int x = -1; x <= 1; x++ )
        {
            for( int y = -1; y <= 1; y++ )
            {
                if( x == 0 || y == 0 )
                    continue;

                // Moves the window onto the N vertices appended by the last pass, so each pass
                // shifts the current copy of the text.
                start = end; end = output.Count;
                ApplyShadowZeroAlloc( output, effectColor, start, output.Count, x * effectDistance.x * 0.707f, y * effectDistance.y * 0.707f );
            }
        }

        // The four axis-aligned outline copies follow the diagonal ones and use the full
        // effectDistance on one axis.
        start = end; end = output.Count;
        ApplyShadowZeroAlloc( output, effectColor, start, output.Count, -effectDistance.x, 0 );

        start = end; end = output.Count;
        ApplyShadowZeroAlloc( output, effectColor, start, output.Count, effectDistance.x, 0 );

        start = end; end = output.Count;
        ApplyShadowZeroAlloc( output, effectColor, start, output.Count, 0, -effectDistance.y );

        start = end; end = output.Count;
        ApplyShadowZeroAlloc( output, effectColor, start, output.Count, 0, effectDistance.y );

        // Fancy Text is a special case.
        if( ( (Graphic)GetComponent<Text>() ).material.shader == Shader.Find( "Text Effects/Fancy Text" ) )
        {
            // Only the first 8N vertices, the outline, are changed; the last N glyph vertices keep
            // their uv1.
            for( int i = 0; i < output.Count - neededCapacity; i++ )
            {
                var v = output[i];
                v.uv1 = new Vector2( 0, 0 );
                output[i] = v;
            }
        }

        // The helper's mesh is rebuilt from the combined triangle stream;
        // AddUIVertexTriangleStream reads the list as consecutive triangles.
        vh.Clear();
        vh.AddUIVertexTriangleStream( output );
    }
}

/*
 * Draws an outline around a UI graphic by placing eight offset, recoloured copies of its mesh
 * beneath the original. ModifyMesh reads the vertex stream, scales the offset for best-fit text,
 * and runs ApplyShadow once per direction: four diagonals, then horizontal and vertical. Each pass
 * turns the current original block into a shadow and appends a fresh copy, leaving the originals
 * last so they draw on top. Setters mark the vertices dirty to trigger a rebuild.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using UnityEngine.UI;

public class NicerOutline : BaseMeshEffect
{
    [SerializeField]
    private Color m_EffectColor = new Color(0, 0, 0, 0.5f);
    [SerializeField]
    private Vector2 m_EffectDistance = new Vector2(1, -1);
    [SerializeField]
    private bool m_UseGraphicAlpha = true;

    public Color effectColor
    {
        get { return m_EffectColor; }
        set {
            m_EffectColor = value;
            if (graphic != null)
                graphic.SetVerticesDirty();
        }
    }

    public Vector2 effectDistance
    {
        get { return m_EffectDistance; }
        set {
            // Each axis is clamped to -600..600 before comparing, and an unchanged value returns
            // early without marking the mesh for rebuild.
            if (value.x > 600) value.x = 600;
            if (value.x < -600) value.x = -600;
            if (value.y > 600) value.y = 600;
            if (value.y < -600) value.y = -600;
            if (m_EffectDistance == value)
                return;

            m_EffectDistance = value;

            if (graphic != null)
                graphic.SetVerticesDirty();
        }
    }

    public bool useGraphicAlpha
    {
        get { return m_UseGraphicAlpha; }
        set {
            m_UseGraphicAlpha = value;
            if (graphic != null)
                graphic.SetVerticesDirty();
        }
    }

    //   ApplyShadowZeroAlloc is an Zero-GC-Alloc version of the original Shadow.ApplyShadow
    protected void ApplyShadowZeroAlloc(List<UIVertex> verts, Color32 color, int start, int end, float x, float y)
    {
        UIVertex vt;

        // A pass appends at most Count vertices, so doubling the capacity up front keeps Add from
        // reallocating inside the loop.
        int verts_count = verts.Count * 2;
        if(verts.Capacity < verts_count)
            verts.Capacity = verts_count;

        for(int i = start; i < end; ++i)
        {
            vt = verts[i];
            // Appending the untouched vertex before overwriting slot i keeps a fresh original
            // block at the end for the next pass, which starts at the old count.
            verts.Add(vt);

            Vector3 v = vt.position;
            v.x += x;
            v.y += y;
            vt.position = v;
            var newColor = color;
            if(m_UseGraphicAlpha)
                newColor.a = (byte)((newColor.a * verts[i].color.a) / 255);
            vt.color = newColor;
            verts[i] = vt;
        }
    }

    // Apply the shadow effect (original code from Shadow.ApplyShadow which doesn't have the Zero-Alloc implementation)
    protected void ApplyShadow(List<UIVertex> verts, Color32 color, int start, int end, float x, float y)
    {
       int verts_count = verts.Count * 2;
       if(verts.Capacity < verts_count)
            verts.Capacity = verts_count;

        ApplyShadowZeroAlloc(verts, color, start, end, x, y);
    }

    public override void ModifyMesh(VertexHelper vh)
    {
        if (!IsActive())
            return;

        var verts = new List<UIVertex>();
        vh.GetUIVertexStream(verts);

        // We'll first calculate how much offset 1 pixel of font size would represent in our mesh, and then adjust this with the distance per pixel for our _resizeTextForBestFit field
        var text = GetComponent<Text>();
        float bestFitRatio = 1.0f;

        // For best-fit text the offset shrinks with the size actually used, e.g. size 30 with a
        // maximum of 41 gives 30/40 = 0.75, so (1,-1) becomes (0.75,-0.75).
        if (text && text.resizeTextForBestFit)
            bestFitRatio = (float)text.cachedTextGenerator.fontSizeUsedForBestFit / (text.resizeTextMaxSize - 1);

        float x = effectDistance.x * bestFitRatio;
        float y = effectDistance.y * bestFitRatio;

        int start = 0;
        int Ni = verts.Count;

        ApplyShadow(verts, effectColor, start, verts.Count, x, y);
        start = Ni;

        Ni = verts.Count;
        ApplyShadow(verts, effectColor, start, verts.Count, x, -y);
        start = Ni;

        Ni = verts.Count;
        ApplyShadow(verts, effectColor, start, verts.Count, -x, y);
        start = Ni;

        Ni = verts.Count;
        ApplyShadow(verts, effectColor, start, verts.Count, -x, -y);
        start = Ni;

        Ni = verts.Count;
        ApplyShadow(verts, effectColor, start, verts.Count, x, 0);
        start = Ni;

        Ni = verts.Count;
        ApplyShadow(verts, effectColor, start, verts.Count, -x, 0);
        start = Ni;

        Ni = verts.Count;
        ApplyShadow(verts, effectColor, start, verts.Count, 0, y);
        start = Ni;

        Ni = verts.Count;
        ApplyShadow(verts, effectColor, start, verts.Count, 0, -y);
        start = Ni;
        
        vh.Clear();
        vh.AddUIVertexTriangleStream(verts);
    }
}

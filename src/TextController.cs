/*
 * A mesh effect that makes UI text tremble: every 0.05 s Update marks the Graphic's vertices
 * dirty, and the rebuild shifts each glyph by one unit in a random direction.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TextController : BaseMeshEffect
{
    private float time;
    private float radius = 1.0f;//震えの強さ

    public override void ModifyMesh(VertexHelper vh)
    {
        if (!IsActive())
        {
            return;
        }

        // Each glyph arrives as two triangles, six vertices, which is why TextMove steps by six.
        List<UIVertex> vertices = new List<UIVertex>();//textの文字を配列に
        vh.GetUIVertexStream(vertices);

        TextMove(ref vertices);

        // The mesh is rebuilt from the shifted stream; without Clear the moved glyphs would be
        // added on top of the old ones.
        vh.Clear();

        vh.AddUIVertexTriangleStream(vertices);


    }
    void TextMove(ref List<UIVertex> vertices)
    {
        // The stream length must be a multiple of six. All six vertices of a glyph get the same
        // offset, so each character moves as a whole without distorting.
        for (int i = 0; i < vertices.Count; i += 6)
        {
            // The integer overload of Random.Range gives whole degrees from 0 to 359.
            float angle = Random.Range(0, 360) * Mathf.Deg2Rad;//360度回転する
            Vector3 pos = new Vector3(radius * Mathf.Cos(angle), radius * Mathf.Sin(angle), 0);
            for (int j = 0; j < 6; j++)
            {
                UIVertex v = vertices[i + j];
                v.position += pos;
                vertices[i + j] = v;
            }
        }
    }
    void Update()
    {
        time += Time.deltaTime;
        // Rebuilds at most about twenty times a second rather than every frame, which sets the
        // jitter speed.
        if (time > 0.05f)
        {
            time = 0.0f;
            GetComponent<Graphic>().SetVerticesDirty();//指定したメッシュをupdate
        }
    }
}

// Stand-in for the Unity engine (headless): UI graphics (Canvas, Graphic, Text, Image, RawImage) and their vertex meshes
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
        public Vector4 uv0;
    }

    public class Canvas : Behaviour
    {
        // Layout pass of every live canvas: content size fitters resize to their content.
        public static void ForceUpdateCanvases()
        {
            // Only ContentSizeFitter components are laid out here, unlike Unity, whose call
            // performs every pending layout and graphic rebuild.
            foreach (var f in Headless.Live<ContentSizeFitter>().ToArray())
                if (f.IsActive()) { f.SetLayoutHorizontal(); f.SetLayoutVertical(); }
        }
    }
}

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        readonly List<UIVertex> verts = new List<UIVertex>();
        readonly List<int> indices = new List<int>();

        public int currentVertCount => verts.Count;
        public void Clear() { verts.Clear(); indices.Clear(); }
        public void AddVert(UIVertex v) => verts.Add(v);
        public void AddTriangle(int a, int b, int c) { indices.Add(a); indices.Add(b); indices.Add(c); }

        // One quad = 4 vertices, 2 triangles; the stream has 6 vertices per quad.
        internal void AddQuad(Vector3 min, Vector3 max, Color32 c)
        {
            int i = verts.Count;
            AddVert(new UIVertex { position = new Vector3(min.x, max.y, 0), color = c });
            AddVert(new UIVertex { position = new Vector3(max.x, max.y, 0), color = c, uv0 = new Vector4(1, 0, 0, 0) });
            AddVert(new UIVertex { position = new Vector3(max.x, min.y, 0), color = c, uv0 = new Vector4(1, 1, 0, 0) });
            AddVert(new UIVertex { position = new Vector3(min.x, min.y, 0), color = c, uv0 = new Vector4(0, 1, 0, 0) });
            AddTriangle(i, i + 1, i + 2); AddTriangle(i + 2, i + 3, i);
        }

        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            foreach (int i in indices) stream.Add(verts[i]);
        }

        public void AddUIVertexTriangleStream(List<UIVertex> stream)
        {
            foreach (var v in stream) { indices.Add(verts.Count); verts.Add(v); }
        }

        internal List<UIVertex> ToStream() { var s = new List<UIVertex>(); GetUIVertexStream(s); return s; }
    }

    // The mesh is rebuilt at once when marked dirty (Unity does it before the frame is drawn): the
    // graphic fills a VertexHelper, then every BaseMeshEffect on the object modifies it.
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        Color m_Color = Color.white;
        public bool raycastTarget = true;
        internal List<UIVertex> mesh = new List<UIVertex>();

        public virtual Color color { get => m_Color; set { if (m_Color == value) return; m_Color = value; SetVerticesDirty(); } }
        public RectTransform rectTransform => transform as RectTransform;

        protected override void OnEnable() { base.OnEnable(); Rebuild(); }

        public virtual void SetVerticesDirty() { if (IsActive()) Rebuild(); }

        void Rebuild()
        {
            var vh = new VertexHelper();
            OnPopulateMesh(vh);
            foreach (var e in GetComponents<BaseMeshEffect>()) e.ModifyMesh(vh);
            mesh = vh.ToStream();
        }

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            var rt = rectTransform;
            var s = rt != null ? rt.sizeDelta : Vector2.zero;
            // The quad is centred on the object and sized by sizeDelta alone, so a size of 100 by
            // 40 gives corners at -50,-20 and 50,20 whatever the pivot or anchors, unlike Unity,
            // which builds it from the pixel-adjusted rect that follows the pivot.
            vh.AddQuad(new Vector3(-s.x / 2, -s.y / 2, 0), new Vector3(s.x / 2, s.y / 2, 0), color);
        }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        string m_Text = "";
        int m_FontSize = 14;

        public virtual string text { get => m_Text; set { value ??= ""; if (m_Text == value) return; m_Text = value; SetVerticesDirty(); } }
        public int fontSize { get => m_FontSize; set { if (m_FontSize == value) return; m_FontSize = value; SetVerticesDirty(); } }

        // Fixed-pitch layout: one quad per visible character, advance = half the font size, one line per '\n'.
        protected override void OnPopulateMesh(VertexHelper vh)
        {
            float adv = m_FontSize * 0.5f, y = 0;
            foreach (var line in m_Text.Split('\n'))
            {
                for (int i = 0; i < line.Length; i++)
                    if (!char.IsWhiteSpace(line[i])) vh.AddQuad(new Vector3(i * adv, y - m_FontSize, 0), new Vector3((i + 1) * adv, y, 0), color);
                y -= m_FontSize;
            }
        }
    }

    public class Image : MaskableGraphic
    {
        float m_FillAmount = 1f;
        public float fillAmount { get => m_FillAmount; set { value = Mathf.Clamp01(value); if (m_FillAmount == value) return; m_FillAmount = value; SetVerticesDirty(); } }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        protected Graphic graphic => GetComponent<Graphic>();
        protected override void OnEnable() { base.OnEnable(); graphic?.SetVerticesDirty(); }
        protected override void OnDisable() { graphic?.SetVerticesDirty(); base.OnDisable(); }
        public abstract void ModifyMesh(VertexHelper vh);
    }
}

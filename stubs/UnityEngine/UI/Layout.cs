// Stand-in for the Unity engine (headless): UI scrolling, scaling and layout (ScrollRect, CanvasScaler, layout groups, ContentSizeFitter)
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // Scroll position as state: (0,0) is bottom-left, vertical 1 is the top.
    public class ScrollRect : UIBehaviour
    {
        Vector2 m_Position = new Vector2(0, 1);

        public Vector2 normalizedPosition { get => m_Position; set => m_Position = value; }
        public float horizontalNormalizedPosition { get => m_Position.x; set => normalizedPosition = new Vector2(value, m_Position.y); }
        public float verticalNormalizedPosition { get => m_Position.y; set => normalizedPosition = new Vector2(m_Position.x, value); }
    }

    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public ScaleMode uiScaleMode;
        public float scaleFactor = 1;
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        public TextAnchor childAlignment;
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing;
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    // Preferred size without a text engine: a Text is fontSize high per line and half of it wide per
    // character; a layout group adds up (along its axis, with spacing) or takes the largest of its
    // active children; anything else keeps its own sizeDelta.
    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }
        public FitMode horizontalFit, verticalFit;

        public void SetLayoutHorizontal() { if (horizontalFit != FitMode.Unconstrained) Resize(0); }
        public void SetLayoutVertical() { if (verticalFit != FitMode.Unconstrained) Resize(1); }

        void Resize(int axis)
        {
            if (!(transform is RectTransform rt)) return;
            var s = rt.sizeDelta;
            s[axis] = Preferred(rt, axis);
            rt.sizeDelta = s;
        }

        static float Preferred(Transform t, int axis)
        {
            var text = t.GetComponent<Text>();
            if (text != null)
            {
                var lines = text.text.Split('\n');
                return axis == 1 ? lines.Length * text.fontSize : System.Linq.Enumerable.Max(lines, l => l.Length) * text.fontSize * 0.5f;
            }
            var g = t.GetComponent<HorizontalOrVerticalLayoutGroup>();
            if (g == null) return t is RectTransform r ? r.sizeDelta[axis] : 0;
            bool along = (axis == 1) == (g is VerticalLayoutGroup);
            float size = 0; int n = 0;
            for (int i = 0; i < t.childCount; i++)
            {
                var c = t.GetChild(i);
                if (!c.gameObject.activeSelf) continue;
                float p = Preferred(c, axis);
                size = along ? size + p : Mathf.Max(size, p);
                n++;
            }
            return along && n > 1 ? size + g.spacing * (n - 1) : size;
        }
    }
}

// Stand-in for the Unity player and scene files: acts on typed commands as a user would (click, type, key, hold, drag, scroll, select, pull, send, wait, show, quit).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using PullToRefresh;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using UnityEngine.Video;
using VRM;

namespace Player
{
    public class Driver
    {
        public TextWriter Out = Console.Out, Err = Console.Error;
        public bool Quit;
        // Frames run after each command so that its handlers complete.
        public int SettleFrames = 5;

        public void Execute(string line)
        {
            var parts = (line ?? "").Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return;
            string cmd = parts[0], rest = parts.Length > 1 ? parts[1].Trim() : "";
            var args = rest.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            string first = args.Length > 0 ? args[0] : "", second = args.Length > 1 ? args[1] : "";
            try
            {
                switch (cmd)
                {
                    case "click": Click(Find(rest)); break;
                    case "type": Type(Find(first), second); break;
                    case "key": Key(rest); break;
                    case "select": Select(Find(first), second); break;
                    case "pull": Need<UIRefreshControl>(Find(rest)).Pull(); break;
                    case "scroll": Need<ScrollRect>(Find(first)).verticalNormalizedPosition = Num(second); break;
                    case "send":
                        var m = second.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
                        if (m.Length == 0) throw new Usage("send OBJECT METHOD [ARGUMENT]");
                        Find(first).SendMessage(m[0], m.Length > 1 ? m[1] : null);
                        break;
                    case "hold": Hold(first, second); break;
                    case "drag": Drag(Find(first), second); break;
                    case "release": Release(rest); break;
                    case "wait":
                        if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out var s)) throw new Usage("can't parse: " + line);
                        Headless.Run(s);
                        return;
                    case "show": Show(rest.Length > 0 ? Find(rest) : null); return;
                    case "quit": Quit = true; Application.Quit(); return;
                    default: throw new Usage("can't parse: " + line);
                }
            }
            catch (Usage e) { Err.WriteLine(e.Message); return; }
            catch (Exception e) { Err.WriteLine("[Exception] " + e); }
            for (int i = 0; i < SettleFrames && !Headless.QuitRequested; i++) Headless.Run(0);
        }

        sealed class Usage : Exception { public Usage(string m) : base(m) { } }

        static float Num(string s) => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : throw new Usage("not a number: " + s);

        static GameObject Find(string nameOrPath)
        {
            var g = nameOrPath.Length > 0 ? Headless.FindPath(nameOrPath) : null;
            return g != null ? g : throw new Usage("no object " + nameOrPath);
        }

        static T Need<T>(GameObject g) where T : Component { var c = g.GetComponent<T>(); return c != null ? c : throw new Usage(g.name + " has no " + typeof(T).Name); }

        // Selects the object, then presses it as the pointer would: a button, toggle or input field by its click handler,
        // a 3D object (with a collider) by a mouse click at its place on the screen of the main camera.
        void Click(GameObject g)
        {
            EventSystem.current?.SetSelectedGameObject(g);
            var handler = g.GetComponents<MonoBehaviour>().OfType<IPointerClickHandler>().FirstOrDefault();
            // The click handler is looked up on this object only, and it gets just OnPointerClick,
            // with no press, release or position. Unity's input module instead sends down, up and
            // click, each to the nearest ancestor that handles it.
            if (handler != null) { handler.OnPointerClick(new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left }); return; }
            var cam = Camera.main;
            if (g.GetComponentInChildren<Collider>() == null || cam == null) throw new Usage(g.name + " can't be clicked");
            Headless.Click(ScreenPoint(cam, g.GetComponentInChildren<Collider>().transform.position));
        }

        // The inverse of Camera.ScreenToWorldPoint: a perspective projection over the whole screen.
        static Vector3 ScreenPoint(Camera cam, Vector3 world)
        {
            var d = cam.transform.InverseTransformDirection(world - cam.transform.position);
            float w = Math.Max(1, Screen.width), h = Math.Max(1, Screen.height), halfH = Mathf.Tan(cam.fieldOfView * Mathf.Deg2Rad / 2) * d.z, halfW = halfH * w / h;
            if (d.z <= 0) throw new Usage("the object is behind the camera");
            // z is 0 here and the camera's viewport rect is not applied, unlike
            // Camera.WorldToScreenPoint, which puts the distance from the camera in z.
            return new Vector3((d.x / halfW + 1) * w / 2, (d.y / halfH + 1) * h / 2, 0);
        }

        void Type(GameObject g, string text)
        {
            var f = Need<InputField>(g);
            EventSystem.current?.SetSelectedGameObject(g);
            f.ActivateInputField();
            f.text = text;
        }

        static void Key(string name)
        {
            if (KeyCodeNamed(name, out var k)) Headless.PressKey(k);
            else if (name.Length > 0) Headless.PressKey(name);
            else throw new Usage("no key named");
        }

        // A KeyCode name (not a number, which Unity's key names use for the digit keys).
        static bool KeyCodeNamed(string name, out KeyCode k) => Enum.TryParse(name, true, out k) && !int.TryParse(name, out _);

        // hold SECONDS KEY|AXIS=VALUE[, ...]: keys (or mouse buttons) held down and axes set while the frames of that time run.
        static void Hold(string seconds, string items)
        {
            float s = Num(seconds);
            var undo = new List<Action>();
            if (items.Length == 0) throw new Usage("hold SECONDS KEY|AXIS=VALUE[, ...]");
            try
            {
                foreach (var item in items.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
                {
                    int i = item.IndexOf('=');
                    if (i > 0) { var axis = item.Substring(0, i).Trim(); Headless.SetAxis(axis, Num(item.Substring(i + 1).Trim())); undo.Add(() => Headless.SetAxis(axis, 0)); }
                    else if (KeyCodeNamed(item, out var k)) { Headless.HoldKey(k, true); undo.Add(() => Headless.HoldKey(k, false)); }
                    else { Headless.HoldKey(item, true); undo.Add(() => Headless.HoldKey(item, false)); }
                }
                Headless.Run(s);
            }
            finally { foreach (var u in undo) u(); }
        }

        // drag OBJECT X Y [hold]: the pointer presses the object at its place (the raycast answers it); as in Unity the drag goes
        // to the object or its nearest ancestor with a drag handler (none: nothing is dragged), through its begin-drag and drag
        // handlers to the screen point, a frame a step, then lets go unless held for `release`.
        GameObject dragged;
        PointerEventData dragData;

        void Drag(GameObject g, string to)
        {
            var a = to.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (a.Length < 2) throw new Usage("drag OBJECT X Y [hold]");
            Release("");
            var es = EventSystem.current;
            // The object's world position is used as the press point. Unity presses at the
            // pointer's screen position, which matches this only on a screen-space overlay canvas.
            Vector2 from = g.transform.position, end = new Vector2(Num(a[0]), Num(a[1]));
            dragged = Handler<IDragHandler>(g);
            if (dragged == null) return;
            // Unity's drag threshold, OnInitializePotentialDrag and the pointer-down call are
            // skipped. delta is never set, so handlers reading eventData.delta get zero, where
            // Unity gives the move since the last frame.
            dragData = new PointerEventData(es) { position = from, button = PointerEventData.InputButton.Left };
            if (es != null) es.PointerTarget = g;
            foreach (var h in dragged.GetComponents<MonoBehaviour>().OfType<IBeginDragHandler>()) h.OnBeginDrag(dragData);
            for (int i = 1; i <= 5; i++)
            {
                dragData.position = Vector2.Lerp(from, end, i / 5f);
                foreach (var h in dragged.GetComponents<MonoBehaviour>().OfType<IDragHandler>()) h.OnDrag(dragData);
                Headless.Run(0);
            }
            if (a.Length < 3 || a[2] != "hold") Release("");
        }

        // release [X Y]: lets go where the drag got to, or at the screen point X Y (moved to and let go in one frame, so with no
        // drag step). As in Unity the drop goes to what lies under the pointer (the pressed object or an ancestor the raycast
        // answers, whose rect holds the point) or its nearest ancestor with a drop handler; the dragged object ends its drag.
        void Release(string at)
        {
            if (dragged == null) return;
            var g = dragged;
            dragged = null;
            var a = at.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (a.Length >= 2) dragData.position = new Vector2(Num(a[0]), Num(a[1]));
            var hits = new List<RaycastResult>();
            EventSystem.current?.RaycastAll(dragData, hits);
            var over = hits.Select(r => r.gameObject).FirstOrDefault(o => Holds(o, dragData.position));
            if (Handler<IDropHandler>(over) is GameObject d)
                foreach (var h in d.GetComponents<MonoBehaviour>().OfType<IDropHandler>()) h.OnDrop(dragData);
            // No OnPointerUp goes out before the drop and end of drag, unlike Unity's input
            // module, which sends it first on release.
            foreach (var h in g.GetComponents<MonoBehaviour>().OfType<IEndDragHandler>()) h.OnEndDrag(dragData);
            if (EventSystem.current != null) EventSystem.current.PointerTarget = null;
        }

        // The object or its nearest ancestor carrying a handler of T (Unity's ExecuteEvents.GetEventHandler).
        static GameObject Handler<T>(GameObject g)
        {
            for (var t = g != null ? g.transform : null; t != null; t = t.parent)
                if (t.GetComponents<MonoBehaviour>().OfType<T>().Any()) return t.gameObject;
            return null;
        }

        // Whether a UI object's rect (its size about its pivot, scaled as it is shown) holds the screen point.
        static bool Holds(GameObject g, Vector2 p)
        {
            if (!(g.transform is RectTransform r)) return false;
            Vector2 size = Vector2.Scale(r.sizeDelta, r.lossyScale), min = (Vector2)r.position - Vector2.Scale(size, r.pivot);
            // Rotation is ignored, unlike Unity's
            // RectTransformUtility.RectangleContainsScreenPoint, so a rotated rect is tested as an
            // upright box.
            return new Rect(min.x, min.y, size.x, size.y).Contains(p);
        }

        static void Select(GameObject g, string option)
        {
            var d = Need<Dropdown>(g);
            int i = d.options.FindIndex(o => o.text == option);
            if (i < 0) throw new Usage(g.name + " has no option " + option);
            d.value = i;
            d.RefreshShownValue();
        }

        // Every active object under root (or in all loaded scenes) that shows something, one a line, then the opened URLs;
        // for the whole screen also the lighting settings and the quality level.
        void Show(GameObject root)
        {
            if (root != null) Show(root.transform, Path(root.transform));
            else foreach (var s in Headless.LoadedScenes) foreach (var g in s.GetRootGameObjects()) Show(g.transform, g.name);
            foreach (var u in Headless.OpenedUrls) Out.WriteLine("opened " + u);
            if (root != null) return;
            Out.WriteLine("lighting sky " + (RenderSettings.skybox != null ? RenderSettings.skybox.name : "none") + " ambient " + RenderSettings.ambientMode
                + (RenderSettings.ambientMode == UnityEngine.Rendering.AmbientMode.Trilight ? $" {C(RenderSettings.ambientSkyColor)} {C(RenderSettings.ambientEquatorColor)} {C(RenderSettings.ambientGroundColor)}" : "")
                + " reflection " + RenderSettings.defaultReflectionMode);
            Out.WriteLine("quality " + QualitySettings.level);
        }

        static string V(Vector3 v) => string.Format(CultureInfo.InvariantCulture, "({0}, {1}, {2})", N(v.x), N(v.y), N(v.z));
        static string V(Vector2 v) => string.Format(CultureInfo.InvariantCulture, "({0}, {1})", N(v.x), N(v.y));
        static string C(Color c) => string.Format(CultureInfo.InvariantCulture, "({0}, {1}, {2})", N(c.r), N(c.g), N(c.b));
        static string N(float f) { var r = Math.Round(f, 2); return (r == 0 ? 0 : r).ToString(CultureInfo.InvariantCulture); }

        static string Path(Transform t) => t.parent == null ? t.name : Path(t.parent) + "/" + t.name;

        void Show(Transform t, string path)
        {
            if (!t.gameObject.activeInHierarchy) return;
            var b = new StringBuilder();
            var g = t.gameObject;
            if (g.GetComponent<Text>() is Text tx && tx.text.Length > 0) b.Append(" \"" + tx.text.Replace("\n", "\\n") + "\"");
            if (g.GetComponent<TextMesh>() is TextMesh tm && tm.text.Length > 0) b.Append(" \"" + tm.text + "\"");
            if (g.GetComponent<InputField>() is InputField f) b.Append(" [input" + (f.isFocused ? " focused" : "") + "] \"" + (f.contentType == InputField.ContentType.Password ? new string('*', f.text.Length) : f.text) + "\"");
            if (g.GetComponent<Toggle>() is Toggle tg) b.Append(tg.isOn ? " [on]" : " [off]");
            if (g.GetComponent<Dropdown>() is Dropdown dd) b.Append(" [dropdown] " + dd.captionText?.text);
            if (g.GetComponent<Slider>() is Slider sl) b.Append(" [slider " + sl.value.ToString("0.00", CultureInfo.InvariantCulture) + "]");
            if (g.GetComponent<Image>() is Image im) b.Append(im.fillAmount < 1 ? " [fill " + im.fillAmount.ToString("0.00", CultureInfo.InvariantCulture) + "]" : " [image]");
            if (g.GetComponent<RawImage>() is RawImage ri) b.Append(ri.texture != null ? $" [texture {ri.texture.width}x{ri.texture.height}]" : " [no texture]");
            if (g.GetComponent<Renderer>() is Renderer r && r.sharedMaterial != null)
                b.Append(" [mesh " + string.Join(",", r.sharedMaterials.Where(m => m != null).Select(m => m.name + (m.mainTexture != null ? $" {m.mainTexture.width}x{m.mainTexture.height}" : ""))) + "]");
            if (g.GetComponent<VideoPlayer>() is VideoPlayer vp) b.Append(vp.isPlaying ? " [video playing]" : " [video stopped]");
            if (g.GetComponent<AudioSource>() is AudioSource au && au.clip != null) b.Append(au.isPlaying ? " [audio playing]" : " [audio stopped]");
            if (!(t is RectTransform) && (g.GetComponent<Renderer>() != null || g.GetComponent<Camera>() != null || g.GetComponent<CharacterController>() != null || g.GetComponent<ParticleSystem>() != null))
                b.Append($" at {V(t.position)} rot {V(t.eulerAngles)} scale {V(t.localScale)}");
            if (g.GetComponent<Button>() is Button bt) b.Append(bt.IsInteractable() && bt.enabled ? " [button]" : " [button disabled]");
            if (g.GetComponent<ScrollRect>() is ScrollRect sr) b.Append(" [scroll " + N(sr.verticalNormalizedPosition) + "]");
            if (g.GetComponent<Graphic>() is Graphic gr && g.GetComponent<BaseMeshEffect>() != null && gr.mesh.Count > 0) b.Append(" [first glyph at " + V((Vector2)gr.mesh[0].position) + "]");
            if (t is RectTransform rt && (rt.anchoredPosition != Vector2.zero || rt.anchorMin != new Vector2(0.5f, 0.5f) || rt.anchorMax != new Vector2(0.5f, 0.5f)))
                b.Append($" pos {V(rt.anchoredPosition)} anchors {V(rt.anchorMin)}-{V(rt.anchorMax)}");
            if (g.GetComponent<Camera>() is Camera cam)
            {
                var hidden = Enumerable.Range(0, 32).Where(i => (cam.cullingMask & (1 << i)) == 0).ToList();
                var fx = g.GetComponents<MonoBehaviour>().Where(c => c.enabled && c.GetType().Namespace == "UnityStandardAssets.ImageEffects").Select(c => c.GetType().Name).ToList();
                b.Append(" [camera fov " + N(cam.fieldOfView) + (hidden.Count > 0 ? " hides layers " + string.Join(",", hidden) : "") + (fx.Count > 0 ? " effects " + string.Join(",", fx) : "") + "]");
            }
            if (g.GetComponent<Light>() is Light li) b.Append($" [light {C(li.color)} intensity {N(li.intensity)} spot {N(li.spotAngle)}]");
            if (g.GetComponent<Animator>() is Animator an)
                b.Append(" [animator " + (an.runtimeAnimatorController != null ? an.runtimeAnimatorController.name : "none") + (an.enabled ? "" : " off")
                    + string.Concat(an.flags.Where(f => f.Value).Select(f => " " + f.Key)) + "]");
            if (g.GetComponent<VRMBlendShapeProxy>() is VRMBlendShapeProxy bs && bs.Values.Any(v => v.Value != 0))
                b.Append(" [face " + string.Join(", ", bs.Values.Where(v => v.Value != 0).Select(v => v.Key.Name + " " + N(v.Value))) + "]");
            if (g.GetComponent<ParticleSystem>() is ParticleSystem ps) b.Append(" [particles " + ps.particleCount + "]");
            if (g.GetComponent<PostProcessVolume>() is PostProcessVolume pv && pv.profile != null)
                foreach (var e in pv.profile.settings.Where(e => e.active && e.enabled.value))
                    b.Append(" [" + e.name + string.Concat(e.GetType().GetFields().Where(f => f.Name != "enabled" && f.FieldType.GetField("value") != null)
                        .Select(f => { var v = f.GetValue(e); v = v.GetType().GetField("value").GetValue(v); return " " + f.Name + " " + (v is float x ? N(x) : v is Color c ? C(c) : v is Vector2 v2 ? V(v2) : v.ToString()); })) + "]");
            if (b.Length > 0) Out.WriteLine(path + b);
            for (int i = 0; i < t.childCount; i++) Show(t.GetChild(i), path + "/" + t.GetChild(i).name);
        }
    }
}

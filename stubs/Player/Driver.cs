// Stand-in for the Unity player and scene files: acts on typed commands as a user would (click, type, key, select, pull, wait, show, quit).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using PullToRefresh;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;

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
            if (Enum.TryParse<KeyCode>(name, true, out var k) && !int.TryParse(name, out _)) Headless.PressKey(k);
            else if (name.Length > 0) Headless.PressKey(name);
            else throw new Usage("no key named");
        }

        static void Select(GameObject g, string option)
        {
            var d = Need<Dropdown>(g);
            int i = d.options.FindIndex(o => o.text == option);
            if (i < 0) throw new Usage(g.name + " has no option " + option);
            d.value = i;
            d.RefreshShownValue();
        }

        // Every active object under root (or in all loaded scenes) that shows something, one a line, then the opened URLs.
        void Show(GameObject root)
        {
            if (root != null) Show(root.transform, Path(root.transform));
            else foreach (var s in Headless.LoadedScenes) foreach (var g in s.GetRootGameObjects()) Show(g.transform, g.name);
            foreach (var u in Headless.OpenedUrls) Out.WriteLine("opened " + u);
        }

        static string V(Vector3 v) => string.Format(CultureInfo.InvariantCulture, "({0}, {1}, {2})", N(v.x), N(v.y), N(v.z));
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
            if (!(t is RectTransform) && (g.GetComponent<Renderer>() != null || g.GetComponent<Camera>() != null || g.GetComponent<CharacterController>() != null))
                b.Append($" at {V(t.position)} rot {V(t.eulerAngles)} scale {V(t.localScale)}");
            if (g.GetComponent<Button>() is Button bt) b.Append(bt.IsInteractable() && bt.enabled ? " [button]" : " [button disabled]");
            if (b.Length > 0) Out.WriteLine(path + b);
            for (int i = 0; i < t.childCount; i++) Show(t.GetChild(i), path + "/" + t.GetChild(i).name);
        }
    }
}

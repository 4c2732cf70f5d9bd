// Stand-in for the Unity engine (headless): the UI event system (selection, pointer data, handler interfaces, UI raycast)
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }

    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class BaseEventData
    {
        protected readonly EventSystem m_EventSystem;
        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position;
        public InputButton button;
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    // There is no renderer, so what lies under the pointer is told by the host: PointerTarget is the UI
    // object the player points at. RaycastAll returns it, then each active ancestor carrying a Graphic
    // with raycastTarget, nearest first (the order Unity uses for nested UI).
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();
        public static EventSystem current { get { systems.RemoveAll(s => s == null); return systems.Count > 0 ? systems[0] : null; } }

        GameObject selected;
        bool selecting;
        public GameObject PointerTarget, firstSelectedGameObject;
        public GameObject currentSelectedGameObject => selected;

        protected override void OnEnable() { base.OnEnable(); if (!systems.Contains(this)) systems.Add(this); }
        protected override void Start() { base.Start(); if (firstSelectedGameObject != null) SetSelectedGameObject(firstSelectedGameObject); }
        protected override void OnDisable() { systems.Remove(this); base.OnDisable(); }

        public void SetSelectedGameObject(GameObject go) => SetSelectedGameObject(go, new BaseEventData(this));

        // The old selection gets OnDeselect, then the new one OnSelect (an InputField ends or starts editing).
        public void SetSelectedGameObject(GameObject go, BaseEventData data)
        {
            // A nested call made during a selection change is dropped silently, unlike Unity,
            // which logs an error for it.
            if (selecting || (object)go == selected) return;
            selecting = true;
            try
            {
                var old = selected;
                // Handlers on disabled components get OnDeselect and OnSelect as well, unlike
                // Unity's ExecuteEvents, which skips components that are not active and enabled.
                if (old != null) foreach (var h in old.GetComponents<MonoBehaviour>().OfType<IDeselectHandler>().ToArray()) h.OnDeselect(data);
                selected = go;
                if (go != null) foreach (var h in go.GetComponents<MonoBehaviour>().OfType<ISelectHandler>().ToArray()) h.OnSelect(data);
            }
            finally { selecting = false; }
        }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            if (PointerTarget == null || !PointerTarget.activeInHierarchy) return;
            raycastResults.Add(new RaycastResult { gameObject = PointerTarget });
            for (var t = PointerTarget.transform.parent; t != null; t = t.parent)
            {
                var g = t.GetComponent<Graphic>();
                if (g != null && g.raycastTarget && g.IsActive()) raycastResults.Add(new RaycastResult { gameObject = t.gameObject });
            }
        }
    }
}

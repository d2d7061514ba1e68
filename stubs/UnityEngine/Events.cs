// Stand-in for the Unity engine: UnityEvent and EventSystems (pointer events, handler interfaces, EventTrigger).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    /// <summary>A listener saved with the scene or prefab: the target's public method, taking no argument or the event's own.</summary>
    [Serializable]
    internal class PersistentCall
    {
        public Object m_Target;
        public string m_MethodName;
    }

    /// <summary>Runtime listeners (AddListener) are not copied by Instantiate, as in Unity; persistent calls are, their
    /// targets inside the copied hierarchy pointing into the copy. Persistent calls run first.</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        internal readonly List<Delegate> _listeners = new List<Delegate>();
        public int GetPersistentEventCount() => m_PersistentCalls.Count;
        public void RemoveAllListeners() => _listeners.Clear();
        internal UnityEventBase CloneFor(Dictionary<object, object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            copy.m_PersistentCalls = m_PersistentCalls.Select(c => new PersistentCall { m_Target = c.m_Target != null && map.TryGetValue(c.m_Target, out var t) ? (Object)t : c.m_Target, m_MethodName = c.m_MethodName }).ToList();
            return copy;
        }
        protected void Fire(params object[] args)
        {
            foreach (var c in m_PersistentCalls.ToList())
            {
                if (c.m_Target == null) continue;
                var method = c.m_Target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).First(m => m.Name == c.m_MethodName && m.GetParameters().Length <= args.Length);
                try { method.Invoke(c.m_Target, args.Take(method.GetParameters().Length).ToArray()); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
            foreach (var l in _listeners.ToList())
            {
                if (l.Target is Object o && o == null) continue;
                try { l.DynamicInvoke(args); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
        }
        /// <summary>How many listeners are attached (for a host that checks the wiring).</summary>
        public int ListenerCount => _listeners.Count;
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => _listeners.Add(call);
        public void RemoveListener(UnityAction call) => _listeners.Remove(call);
        public void Invoke() => Fire();
    }
    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => _listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => _listeners.Remove(call);
        public void Invoke(T0 arg0) => Fire(arg0);
    }
    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => _listeners.Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => _listeners.Remove(call);
        public void Invoke(T0 arg0, T1 arg1) => Fire(arg0, arg1);
    }
    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => _listeners.Add(call);
        public void RemoveListener(UnityAction<T0, T1, T2> call) => _listeners.Remove(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) => Fire(arg0, arg1, arg2);
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnRectTransformDimensionsChange() { }
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem _current;
        public static EventSystem current { get => _current != null ? _current : (_current = FindObjectOfType<EventSystem>()); set => _current = value; }
        public GameObject currentSelectedGameObject { get; private set; }
        /// <summary>
        /// Always false in this stub. In Unity it is true while SetSelectedGameObject runs, and a
        /// nested selection made during that call is refused with an error. Here a select or
        /// deselect handler that selects again re-enters SetSelectedGameObject.
        /// </summary>
        public bool alreadySelecting => false;
        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));
        public void SetSelectedGameObject(GameObject selected, BaseEventData data)
        {
            if (currentSelectedGameObject == selected) return;
            var old = currentSelectedGameObject;
            currentSelectedGameObject = selected;
            if (old != null) foreach (var h in old.GetComponents<IDeselectHandler>()) h.OnDeselect(data);
            if (selected != null) foreach (var h in selected.GetComponents<ISelectHandler>()) h.OnSelect(data);
        }
        /// <summary>
        /// This stub does no raycasts and always returns false. Unity reports whether the pointer
        /// is over an object hit by the event system's raycasts.
        /// </summary>
        public bool IsPointerOverGameObject() => false;
        public bool IsPointerOverGameObject(int pointerId) => false;
    }

    public class AbstractEventData { public bool used { get; private set; } public void Use() => used = true; }
    public class BaseEventData : AbstractEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
        /// <summary>
        /// Here this is a plain property. In Unity it reads and sets the event system's current
        /// selection.
        /// </summary>
        public GameObject selectedObject { get; set; }
    }
    public struct RaycastResult { public GameObject gameObject { get; set; } public Vector3 worldPosition { get; set; } }
    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left, Right, Middle }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public int pointerId { get; set; }
        public int clickCount { get; set; } = 1;
        public InputButton button { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public GameObject pointerEnter { get; set; }
        public Camera pressEventCamera { get; set; }
        public Camera enterEventCamera { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }
        public bool dragging { get; set; }
    }
    public class AxisEventData : BaseEventData { public AxisEventData(EventSystem e) : base(e) { } public Vector2 moveVector { get; set; } }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
    public interface ICancelHandler : IEventSystemHandler { void OnCancel(BaseEventData eventData); }
    public interface IMoveHandler : IEventSystemHandler { void OnMove(AxisEventData eventData); }
    public interface IUpdateSelectedHandler : IEventSystemHandler { void OnUpdateSelected(BaseEventData eventData); }
    public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);
        public static EventFunction<IPointerClickHandler> pointerClickHandler => (h, d) => h.OnPointerClick((PointerEventData)d);
        public static EventFunction<IPointerDownHandler> pointerDownHandler => (h, d) => h.OnPointerDown((PointerEventData)d);
        public static EventFunction<IPointerUpHandler> pointerUpHandler => (h, d) => h.OnPointerUp((PointerEventData)d);
        public static EventFunction<ISubmitHandler> submitHandler => (h, d) => h.OnSubmit(d);
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            var handlers = target.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToList();
            // A handler that throws sends the exception to the caller and skips the remaining
            // handlers. Unity logs each exception and goes on to the next handler.
            foreach (var h in handlers) functor(h, eventData);
            return handlers.Count > 0;
        }
    }

    public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag, Drop, Scroll, UpdateSelected, Select, Deselect, Move, InitializePotentialDrag, BeginDrag, EndDrag, Submit, Cancel }

    /// <summary>
    /// Unity's EventTrigger also takes drop, scroll, update-selected, move,
    /// initialize-potential-drag and cancel events. This one does not, so entries of those types
    /// never fire.
    /// </summary>
    public class EventTrigger : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler,
        IBeginDragHandler, IDragHandler, IEndDragHandler, ISelectHandler, IDeselectHandler, ISubmitHandler
    {
        [Serializable] public class TriggerEvent : Events.UnityEvent<BaseEventData> { }
        [Serializable] public class Entry { public EventTriggerType eventID = EventTriggerType.PointerClick; public TriggerEvent callback = new TriggerEvent(); }
        [SerializeField] List<Entry> m_Delegates = new List<Entry>();
        public List<Entry> triggers { get => m_Delegates; set => m_Delegates = value; }
        void Execute(EventTriggerType id, BaseEventData data) { foreach (var e in triggers.Where(t => t.eventID == id).ToList()) e.callback.Invoke(data); }
        public virtual void OnPointerClick(PointerEventData d) => Execute(EventTriggerType.PointerClick, d);
        public virtual void OnPointerDown(PointerEventData d) => Execute(EventTriggerType.PointerDown, d);
        public virtual void OnPointerUp(PointerEventData d) => Execute(EventTriggerType.PointerUp, d);
        public virtual void OnPointerEnter(PointerEventData d) => Execute(EventTriggerType.PointerEnter, d);
        public virtual void OnPointerExit(PointerEventData d) => Execute(EventTriggerType.PointerExit, d);
        public virtual void OnBeginDrag(PointerEventData d) => Execute(EventTriggerType.BeginDrag, d);
        public virtual void OnDrag(PointerEventData d) => Execute(EventTriggerType.Drag, d);
        public virtual void OnEndDrag(PointerEventData d) => Execute(EventTriggerType.EndDrag, d);
        public virtual void OnSelect(BaseEventData d) => Execute(EventTriggerType.Select, d);
        public virtual void OnDeselect(BaseEventData d) => Execute(EventTriggerType.Deselect, d);
        public virtual void OnSubmit(BaseEventData d) => Execute(EventTriggerType.Submit, d);
    }

    public abstract class BaseInputModule : UIBehaviour { public abstract void Process(); }
}

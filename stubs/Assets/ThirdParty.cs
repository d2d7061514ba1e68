// Stand-ins for third-party Unity assets: the modified dropdown (options with a colour), the VR input
// module that VRCursor drives, and the main-thread dispatcher.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Modified
{
    /// <summary>A Dropdown whose options also carry a colour.</summary>
    public class ModifiedDropdown : Selectable, IPointerClickHandler
    {
        public class OptionData
        {
            public OptionData(string text, Sprite image, Color color) { this.text = text; this.image = image; this.color = color; }
            public string text { get; set; }
            public Sprite image { get; set; }
            public Color color { get; set; }
        }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }
        [SceneWired, SerializeField] Text m_CaptionText;
        int _value;
        public Text captionText { get => m_CaptionText; set => m_CaptionText = value; }
        public List<OptionData> options { get; set; } = new List<OptionData>();
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
        public int value
        {
            get => _value;
            set
            {
                if (value == _value || options.Count == 0) return;
                _value = Mathf.Clamp(value, 0, options.Count - 1);
                RefreshShownValue();
                onValueChanged.Invoke(_value);
            }
        }
        public void RefreshShownValue() { if (m_CaptionText != null) m_CaptionText.text = _value < options.Count ? options[_value].text : ""; }
        public void AddOptions(List<OptionData> list) { options.AddRange(list); RefreshShownValue(); }
        public void ClearOptions() { options.Clear(); _value = 0; RefreshShownValue(); }
        public virtual void OnPointerClick(PointerEventData eventData) { }
    }
}

namespace UnityEngine.UI.Extensions
{
    /// <summary>Sends pointer enter, exit and submit to what the VR cursor touches.</summary>
    public class VRInputModule : BaseInputModule
    {
        public static Vector3 cursorPosition;
        static readonly PointerEventData Data = new PointerEventData(null);
        public static void PointerEnter(GameObject obj) { foreach (var h in obj.GetComponents<IPointerEnterHandler>()) h.OnPointerEnter(Data); }
        public static void PointerExit(GameObject obj) { foreach (var h in obj.GetComponents<IPointerExitHandler>()) h.OnPointerExit(Data); }
        public static void PointerSubmit(GameObject obj) { ExecuteEvents.Execute(obj, Data, ExecuteEvents.submitHandler); }
        public override void Process() { }
    }
}

/// <summary>Runs queued actions on the main thread, in the frame loop's Update.</summary>
public class UnityMainThreadDispatcher : UnityEngine.MonoBehaviour
{
    static UnityMainThreadDispatcher _instance;
    readonly ConcurrentQueue<Action> _queue = new ConcurrentQueue<Action>();
    public static UnityMainThreadDispatcher Instance()
    {
        if (_instance == null) _instance = new UnityEngine.GameObject("UnityMainThreadDispatcher").AddComponent<UnityMainThreadDispatcher>();
        return _instance;
    }
    public void Enqueue(Action action) => _queue.Enqueue(action);
    void Update() { while (_queue.TryDequeue(out var a)) a(); }
}

// Namespaces the app's files name in a using directive without using anything from them. A namespace
// reaches another assembly only through a type in it, so each holds an empty internal one.
namespace CRF.MenuManagement { internal static class NamespaceMarker { } }
namespace CRF.MenuManagement.Views { internal static class NamespaceMarker { } }
namespace Data.Event { internal static class NamespaceMarker { } }
namespace DG.Tweening { internal static class NamespaceMarker { } }
namespace I2.Loc { internal static class NamespaceMarker { } }
namespace Network { internal static class NamespaceMarker { } }
namespace Platform { internal static class NamespaceMarker { } }
namespace Prime31.ZestKit { internal static class NamespaceMarker { } }
namespace RedBjorn.Utils { internal static class NamespaceMarker { } }
namespace SwingFramework.Units { internal static class NamespaceMarker { } }
namespace TOUI.Components { internal static class NamespaceMarker { } }
namespace XPOne { internal static class NamespaceMarker { } }
namespace com.mordritch.SAJ { internal static class NamespaceMarker { } }
namespace www.DalviRel.com { internal static class NamespaceMarker { } }

// Stand-in for the Unity engine: uGUI controls that keep their state and raise their events as a user's action would.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public float planeDistance { get; set; } = 100f;
        public Canvas rootCanvas { get { Canvas c = this; for (var t = transform.parent; t != null; t = t.parent) { var p = t.GetComponent<Canvas>(); if (p != null) c = p; } return c; } }
        public static void ForceUpdateCanvases() { }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public class CanvasRenderer : Component
    {
        float _alpha = 1f;
        public float GetAlpha() => _alpha;
        public void SetAlpha(float alpha) => _alpha = alpha;
        public Color GetColor() => new Color(1, 1, 1, _alpha);
        public void SetColor(Color c) => _alpha = c.a;
        public bool cull { get; set; }
    }

    public class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        public int horizontal => left + right;
        public int vertical => top + bottom;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        [SerializeField] protected Color m_Color = Color.white;
        CanvasRenderer _canvasRenderer;
        public virtual Color color { get => m_Color; set { m_Color = value; SetVerticesDirty(); } }
        Material _material;
        /// <summary>The default material until one is set.</summary>
        public virtual Material material { get => _material ?? (_material = new Material()); set => _material = value; }
        public virtual Material materialForRendering => material;
        public virtual Texture mainTexture => null;
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => transform as RectTransform;
        public Canvas canvas => GetComponentInParent<Canvas>();
        public CanvasRenderer canvasRenderer => _canvasRenderer != null ? _canvasRenderer : (_canvasRenderer = GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>());
        /// <summary>
        /// Always 0 in this stub; in Unity the depth follows the canvas draw order and is -1 for a
        /// graphic that is not drawn.
        /// </summary>
        public int depth => 0;
        public virtual void SetAllDirty() { SetVerticesDirty(); SetMaterialDirty(); }
        public virtual void SetVerticesDirty() { }
        public virtual void SetMaterialDirty() { }
        public virtual void SetLayoutDirty() { }
        public virtual void SetNativeSize() { }
        /// <summary>Fades at once: there is no renderer to animate.</summary>
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) => canvasRenderer.SetAlpha(alpha);
        /// <summary>
        /// Only the alpha of the target colour is kept, and it is set at once. Unity tweens the
        /// renderer's whole colour over the duration, so a colour tint shows here only as alpha.
        /// </summary>
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) => canvasRenderer.SetColor(targetColor);
        /// <summary>The mesh the graphic would draw, through OnPopulateMesh and its mesh effects.</summary>
        public VertexHelper BuildMesh()
        {
            var vh = new VertexHelper();
            OnPopulateMesh(vh);
            foreach (var e in GetComponents<IMeshModifier>()) e.ModifyMesh(vh);
            return vh;
        }
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            var r = rectTransform != null ? rectTransform.rect : new Rect(0, 0, 0, 0);
            vh.Clear();
            vh.AddVert(new Vector3(r.xMin, r.yMin), color, new Vector2(0, 0));
            vh.AddVert(new Vector3(r.xMin, r.yMax), color, new Vector2(0, 1));
            vh.AddVert(new Vector3(r.xMax, r.yMax), color, new Vector2(1, 1));
            vh.AddVert(new Vector3(r.xMax, r.yMin), color, new Vector2(1, 0));
            vh.AddTriangle(0, 1, 2); vh.AddTriangle(2, 3, 0);
        }
    }

    public class MaskableGraphic : Graphic
    {
        public bool maskable { get; set; } = true;
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
        public enum OriginHorizontal { Left, Right }
        public enum Origin360 { Bottom, Right, Top, Left }
        float _fillAmount = 1f;
        public Sprite sprite { get; set; }
        public Sprite overrideSprite { get => _override ?? sprite; set => _override = value; }
        Sprite _override;
        public Type type { get; set; }
        public FillMethod fillMethod { get; set; }
        public int fillOrigin { get; set; }
        public bool fillClockwise { get; set; } = true;
        public bool fillCenter { get; set; } = true;
        public bool preserveAspect { get; set; }
        public float fillAmount { get => _fillAmount; set => _fillAmount = Mathf.Clamp01(value); }
        /// <summary>
        /// Fixed at 1 in this stub; Unity derives it from the sprite's pixels per unit and the
        /// canvas's reference pixels per unit.
        /// </summary>
        public float pixelsPerUnit => 1f;
        public override Texture mainTexture => sprite?.texture;
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
        public Rect uvRect { get; set; } = new Rect(0, 0, 1, 1);
        public override Texture mainTexture => texture;
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = "";
        public virtual string text { get => m_Text; set { m_Text = value ?? ""; SetVerticesDirty(); } }
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public bool supportRichText { get; set; } = true;
        public bool resizeTextForBestFit { get; set; }
        public int resizeTextMinSize { get; set; }
        public int resizeTextMaxSize { get; set; }
        public float lineSpacing { get; set; } = 1f;
        public HorizontalWrapMode horizontalOverflow { get; set; }
        public VerticalWrapMode verticalOverflow { get; set; }
        public bool alignByGeometry { get; set; }
        /// <summary>Estimated from the character count and font size (no font rendering).</summary>
        public float preferredWidth => (m_Text ?? "").Split('\n').Max(l => l.Length) * fontSize * 0.55f;
        public float preferredHeight => (m_Text ?? "").Split('\n').Length * fontSize * 1.15f * lineSpacing;
        /// <summary>One quad per visible character, laid out left to right.</summary>
        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            float x = 0, w = fontSize * 0.55f, h = fontSize;
            foreach (var ch in m_Text ?? "")
            {
                if (char.IsWhiteSpace(ch)) { x += w; continue; }
                int i = vh.currentVertCount;
                vh.AddVert(new Vector3(x, 0), color, Vector2.zero); vh.AddVert(new Vector3(x, h), color, Vector2.up);
                vh.AddVert(new Vector3(x + w, h), color, Vector2.one); vh.AddVert(new Vector3(x + w, 0), color, Vector2.right);
                vh.AddTriangle(i, i + 1, i + 2); vh.AddTriangle(i + 2, i + 3, i);
                x += w;
            }
        }
    }

    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color highlightedColor { get; set; }
        public Color pressedColor { get; set; }
        public Color selectedColor { get; set; }
        public Color disabledColor { get; set; }
        public float colorMultiplier { get; set; }
        public float fadeDuration { get; set; }
        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            normalColor = Color.white, highlightedColor = new Color(0.96f, 0.96f, 0.96f), pressedColor = new Color(0.78f, 0.78f, 0.78f),
            selectedColor = new Color(0.96f, 0.96f, 0.96f), disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f), colorMultiplier = 1f, fadeDuration = 0.1f
        };
    }
    [Serializable] public struct SpriteState { public Sprite highlightedSprite { get; set; } public Sprite pressedSprite { get; set; } public Sprite selectedSprite { get; set; } public Sprite disabledSprite { get; set; } }
    [Serializable] public struct Navigation { public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 } public Mode mode { get; set; } }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler, IMoveHandler
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }
        protected enum SelectionState { Normal, Highlighted, Pressed, Selected, Disabled }
        [SerializeField] bool m_Interactable = true;
        bool _pointerInside, _pointerDown, _selected;
        public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;
        public SpriteState spriteState { get; set; }
        public Transition transition { get; set; } = Transition.ColorTint;
        public Navigation navigation { get; set; }
        public Graphic targetGraphic { get; set; }
        public Image image { get => targetGraphic as Image; set => targetGraphic = value; }
        public Animator animator => GetComponent<Animator>();
        public bool interactable { get => m_Interactable; set { if (m_Interactable == value) return; m_Interactable = value; EvaluateAndTransition(true); } }
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (var t = transform; t != null; t = t.parent)
                foreach (var g in t.GetComponents<CanvasGroup>()) { if (!g.interactable) return false; if (g.ignoreParentGroups) return true; }
            return true;
        }
        protected SelectionState currentSelectionState =>
            !IsInteractable() ? SelectionState.Disabled : _pointerDown ? SelectionState.Pressed : _selected ? SelectionState.Selected : _pointerInside ? SelectionState.Highlighted : SelectionState.Normal;
        void EvaluateAndTransition(bool instant) { if (IsActive()) DoStateTransition(currentSelectionState, instant); }
        protected virtual void DoStateTransition(SelectionState state, bool instant)
        {
            // Only ColorTint is carried out. Unity also swaps sprites from spriteState and sets
            // Animator triggers; here those two transitions do nothing.
            if (transition != Transition.ColorTint || targetGraphic == null) return;
            var c = state == SelectionState.Disabled ? colors.disabledColor : state == SelectionState.Pressed ? colors.pressedColor :
                state == SelectionState.Highlighted ? colors.highlightedColor : state == SelectionState.Selected ? colors.selectedColor : colors.normalColor;
            targetGraphic.CrossFadeColor(c * colors.colorMultiplier, instant ? 0f : colors.fadeDuration, true, true);
        }
        protected override void OnEnable() { base.OnEnable(); EvaluateAndTransition(true); }
        public virtual void Select() { EventSystem.current?.SetSelectedGameObject(gameObject); }
        public virtual void OnPointerDown(PointerEventData eventData) { if (IsInteractable()) Select(); _pointerDown = true; EvaluateAndTransition(false); }
        public virtual void OnPointerUp(PointerEventData eventData) { _pointerDown = false; EvaluateAndTransition(false); }
        public virtual void OnPointerEnter(PointerEventData eventData) { _pointerInside = true; EvaluateAndTransition(false); }
        public virtual void OnPointerExit(PointerEventData eventData) { _pointerInside = false; EvaluateAndTransition(false); }
        public virtual void OnSelect(BaseEventData eventData) { _selected = true; EvaluateAndTransition(false); }
        public virtual void OnDeselect(BaseEventData eventData) { _selected = false; EvaluateAndTransition(false); }
        public virtual void OnMove(AxisEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
        void Press() { if (IsActive() && IsInteractable()) m_OnClick.Invoke(); }
        /// <summary>A click: nothing happens while the button is inactive or not interactable.</summary>
        public virtual void OnPointerClick(PointerEventData eventData) => Press();
        public virtual void OnSubmit(BaseEventData eventData) => Press();
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public enum ToggleTransition { None, Fade }
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleGroup m_Group;
        public ToggleEvent onValueChanged = new ToggleEvent();
        public Graphic graphic;
        public ToggleTransition toggleTransition = ToggleTransition.Fade;

        public ToggleGroup group
        {
            get => m_Group;
            set { m_Group?.UnregisterToggle(this); m_Group = value; if (value != null && IsActive()) { value.RegisterToggle(this); if (m_IsOn) value.NotifyToggleOn(this); } }
        }
        public bool isOn { get => m_IsOn; set => Set(value, true); }
        public void SetIsOnWithoutNotify(bool value) => Set(value, false);
        void Set(bool value, bool notify)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (m_Group != null && IsActive())
            {
                if (m_IsOn || !m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff) { m_IsOn = true; m_Group.NotifyToggleOn(this, notify); }
            }
            // The graphic is shown or hidden at once, even when toggleTransition is Fade; Unity
            // fades it in that case.
            if (graphic != null) graphic.canvasRenderer.SetAlpha(m_IsOn ? 1f : 0f);
            if (notify) onValueChanged.Invoke(m_IsOn);
        }
        protected override void OnEnable() { base.OnEnable(); if (m_Group != null) { m_Group.RegisterToggle(this); if (m_IsOn) m_Group.NotifyToggleOn(this, false); } }
        protected override void OnDisable() { m_Group?.UnregisterToggle(this); base.OnDisable(); }
        void InternalToggle() { if (IsActive() && IsInteractable()) isOn = !isOn; }
        /// <summary>A click flips the toggle (a group keeps one on unless it allows switching off).</summary>
        public virtual void OnPointerClick(PointerEventData eventData) => InternalToggle();
        public virtual void OnSubmit(BaseEventData eventData) => InternalToggle();
    }

    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] bool m_AllowSwitchOff;
        readonly List<Toggle> _toggles = new List<Toggle>();
        public bool allowSwitchOff { get => m_AllowSwitchOff; set => m_AllowSwitchOff = value; }
        public void RegisterToggle(Toggle t) { if (!_toggles.Contains(t)) _toggles.Add(t); }
        public void UnregisterToggle(Toggle t) => _toggles.Remove(t);
        public void NotifyToggleOn(Toggle toggle) => NotifyToggleOn(toggle, true);
        public void NotifyToggleOn(Toggle toggle, bool sendCallback)
        {
            foreach (var t in _toggles.ToList())
                if (t != toggle) { if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false); }
        }
        public bool AnyTogglesOn() => _toggles.Any(t => t.isOn);
        public IEnumerable<Toggle> ActiveToggles() => _toggles.Where(t => t.isOn);
        public Toggle GetFirstActiveToggle() => ActiveToggles().FirstOrDefault();
        public void SetAllTogglesOff(bool sendCallback = true)
        {
            bool old = m_AllowSwitchOff;
            m_AllowSwitchOff = true;
            foreach (var t in _toggles.ToList()) { if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false); }
            m_AllowSwitchOff = old;
        }
    }

    public class Slider : Selectable, IDragHandler, IInitializePotentialDragHandler
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        [SerializeField] float m_MinValue, m_MaxValue = 1f, m_Value;
        [SerializeField] bool m_WholeNumbers;
        [SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();
        public SliderEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public RectTransform fillRect { get; set; }
        public RectTransform handleRect { get; set; }
        public Direction direction { get; set; }
        public float minValue { get => m_MinValue; set { m_MinValue = value; Set(m_Value, true); } }
        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value, true); } }
        public bool wholeNumbers { get => m_WholeNumbers; set { m_WholeNumbers = value; Set(m_Value, true); } }
        public virtual float value { get => m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; set => Set(value, true); }
        public float normalizedValue { get => Mathf.Approximately(minValue, maxValue) ? 0 : Mathf.InverseLerp(minValue, maxValue, value); set => value = Mathf.Lerp(minValue, maxValue, value); }
        public virtual void SetValueWithoutNotify(float input) => Set(input, false);
        protected virtual void Set(float input, bool sendCallback)
        {
            float v = Mathf.Clamp(input, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
            if (m_WholeNumbers) v = Mathf.Round(v);
            if (m_Value == v) return;
            m_Value = v;
            if (sendCallback) m_OnValueChanged.Invoke(v);
        }
        /// <summary>
        /// Empty in this stub: dragging never changes the value. Unity sets the value from the
        /// pointer's position over the slider.
        /// </summary>
        public virtual void OnDrag(PointerEventData eventData) { }
        public virtual void OnInitializePotentialDrag(PointerEventData eventData) { }
    }

    public class Scrollbar : Selectable
    {
        [Serializable] public class ScrollEvent : UnityEvent<float> { }
        float _value;
        public ScrollEvent onValueChanged { get; set; } = new ScrollEvent();
        public float value { get => _value; set { var v = Mathf.Clamp01(value); if (v == _value) return; _value = v; onValueChanged.Invoke(v); } }
        public float size { get; set; } = 0.2f;
    }

    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }
        public enum ScrollbarVisibility { Permanent, AutoHide, AutoHideAndExpandViewport }
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        [SceneWired] [SerializeField] RectTransform m_Content;
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        Vector2 _lastContentPosition;
        public RectTransform content { get => m_Content; set => m_Content = value; }
        public RectTransform viewport { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public MovementType movementType { get; set; } = MovementType.Elastic;
        public bool inertia { get; set; } = true;
        public float decelerationRate { get; set; } = 0.135f;
        public float scrollSensitivity { get; set; } = 1f;
        public float elasticity { get; set; } = 0.1f;
        public Vector2 velocity { get; set; }
        public Scrollbar horizontalScrollbar { get; set; }
        public Scrollbar verticalScrollbar { get; set; }
        public ScrollRectEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public void StopMovement() => velocity = Vector2.zero;

        Vector2 ViewSize => (viewport != null ? viewport : (RectTransform)transform).rect.size;
        Vector2 Range => Vector2.Max(Vector2.zero, (m_Content != null ? m_Content.rect.size : Vector2.zero) - ViewSize);

        /// <summary>0 at the bottom, 1 at the top: content anchored at the top moves up as it scrolls down.</summary>
        public float verticalNormalizedPosition
        {
            get { var r = Range.y; return r <= 0 ? 1f : 1f - m_Content.anchoredPosition.y / r; }
            set => SetNormalized(1, value);
        }
        /// <summary>0 at the left, 1 at the right.</summary>
        public float horizontalNormalizedPosition
        {
            get { var r = Range.x; return r <= 0 ? 0f : -m_Content.anchoredPosition.x / r; }
            set => SetNormalized(0, value);
        }
        public Vector2 normalizedPosition
        {
            get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
            set { SetNormalized(0, value.x); SetNormalized(1, value.y); }
        }
        void SetNormalized(int axis, float value)
        {
            if (m_Content == null) return;
            var p = m_Content.anchoredPosition;
            p[axis] = axis == 1 ? (1f - value) * Range.y : -value * Range.x;
            m_Content.anchoredPosition = p;
            Changed();
        }
        void Changed() { _lastContentPosition = m_Content.anchoredPosition; m_OnValueChanged.Invoke(normalizedPosition); }
        /// <summary>Content moved by a drag or by code is reported once per frame, as Unity does.</summary>
        protected virtual void LateUpdate() { if (m_Content != null && m_Content.anchoredPosition != _lastContentPosition) Changed(); }
        protected override void OnEnable() { base.OnEnable(); if (m_Content != null) _lastContentPosition = m_Content.anchoredPosition; }
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }
        /// <summary>Moves the content by the drag delta along the enabled axes.</summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (m_Content == null) return;
            var d = eventData.delta;
            // The raw delta is added with no clamping to the content's bounds, no elastic
            // pull-back and no inertia, whatever movementType says; Unity applies those.
            m_Content.anchoredPosition += new Vector2(horizontal ? d.x : 0, vertical ? d.y : 0);
            Changed();
        }
        /// <summary>
        /// Empty in this stub; Unity scrolls the content by the wheel delta times
        /// scrollSensitivity.
        /// </summary>
        public virtual void OnScroll(PointerEventData eventData) { }
    }

    public class InputField : Selectable, ISubmitHandler, IPointerClickHandler
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum InputType { Standard, AutoCorrect, Password }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }
        public enum CharacterValidation { None, Integer, Decimal, Alphanumeric, Name, EmailAddress }
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class EndEditEvent : UnityEvent<string> { }
        [SceneWired] [SerializeField] protected Text m_TextComponent;
        [SerializeField] protected string m_Text = "";
        bool _focused;
        public Text textComponent { get => m_TextComponent; set => m_TextComponent = value; }
        public Graphic placeholder { get; set; }
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public SubmitEvent onSubmit { get; set; } = new SubmitEvent();
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public OnValidateInput onValidateInput { get; set; }
        public ContentType contentType { get; set; }
        public InputType inputType { get; set; }
        public LineType lineType { get; set; }
        public CharacterValidation characterValidation { get; set; }
        public TouchScreenKeyboardType keyboardType { get; set; }
        public int characterLimit { get; set; }
        public bool readOnly { get; set; }
        public bool multiLine => lineType != LineType.SingleLine;
        public bool isFocused => _focused;
        public bool wasCanceled => false;
        public int caretPosition { get; set; }
        public Color selectionColor { get; set; }
        public char asteriskChar { get; set; } = '*';
        public string text
        {
            get => m_Text;
            set => SetText(value, true);
        }
        public void SetTextWithoutNotify(string value) => SetText(value, false);
        void SetText(string value, bool notify)
        {
            value = value ?? "";
            if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
            if (m_Text == value) return;
            m_Text = value;
            if (m_TextComponent != null) m_TextComponent.text = contentType == ContentType.Password ? new string(asteriskChar, value.Length) : value;
            if (notify) onValueChanged.Invoke(m_Text);
        }
        public void ActivateInputField() { _focused = true; }
        public void DeactivateInputField() { if (_focused) { _focused = false; onEndEdit.Invoke(m_Text); } }
        public void ForceLabelUpdate() { }
        public void MoveTextEnd(bool shift) => caretPosition = m_Text.Length;
        /// <summary>A user typing: each character passes onValidateInput and the limit, then editing ends.</summary>
        public void Type(string typed)
        {
            if (!IsActive() || !IsInteractable() || readOnly) return;
            ActivateInputField();
            foreach (var ch in typed)
            {
                // Only onValidateInput filters characters here. characterValidation and the number
                // or name content types are not applied as in Unity, so a number field accepts
                // letters.
                var c = onValidateInput != null ? onValidateInput(m_Text, m_Text.Length, ch) : ch;
                if (c != '\0') text = m_Text + c;
            }
            DeactivateInputField();
        }
        public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); base.OnDeselect(eventData); }
        public virtual void OnSubmit(BaseEventData eventData) { onSubmit.Invoke(m_Text); DeactivateInputField(); }
        public virtual void OnPointerClick(PointerEventData eventData) => ActivateInputField();
    }

    public class Dropdown : Selectable, IPointerClickHandler, ISubmitHandler, ICancelHandler
    {
        [Serializable]
        public class OptionData
        {
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public OptionData(Sprite image) { this.image = image; }
            public OptionData(string text, Sprite image) { this.text = text; this.image = image; }
            public string text { get; set; }
            public Sprite image { get; set; }
        }
        [Serializable] public class OptionDataList { public List<OptionData> options { get; set; } = new List<OptionData>(); }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }
        [SceneWired] [SerializeField] Text m_CaptionText;
        [SerializeField] int m_Value;
        [SerializeField] DropdownEvent m_OnValueChanged = new DropdownEvent();
        List<OptionData> _options = new List<OptionData>();
        bool _shown;
        public Text captionText { get => m_CaptionText; set { m_CaptionText = value; RefreshShownValue(); } }
        public Image captionImage { get; set; }
        public Text itemText { get; set; }
        public Image itemImage { get; set; }
        public RectTransform template { get; set; }
        public List<OptionData> options { get => _options; set { _options = value; RefreshShownValue(); } }
        public DropdownEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public bool IsExpanded => _shown;
        public int value { get => m_Value; set => Set(value, true); }
        public void SetValueWithoutNotify(int input) => Set(input, false);
        void Set(int v, bool notify)
        {
            if (Application.isPlaying && (v == m_Value || options.Count == 0)) return;
            m_Value = Mathf.Clamp(v, 0, options.Count - 1);
            RefreshShownValue();
            if (notify) m_OnValueChanged.Invoke(m_Value);
        }
        public void RefreshShownValue()
        {
            var data = options.Count > 0 && m_Value >= 0 && m_Value < options.Count ? options[m_Value] : null;
            if (m_CaptionText != null) m_CaptionText.text = data?.text ?? "";
            if (captionImage != null) captionImage.sprite = data?.image;
        }
        public void AddOptions(List<OptionData> list) { options.AddRange(list); RefreshShownValue(); }
        public void AddOptions(List<string> list) { options.AddRange(list.Select(s => new OptionData(s))); RefreshShownValue(); }
        public void AddOptions(List<Sprite> list) { options.AddRange(list.Select(s => new OptionData(s))); RefreshShownValue(); }
        public void ClearOptions() { options.Clear(); m_Value = 0; RefreshShownValue(); }
        /// <summary>
        /// Only a flag is set in this stub. Unity builds the option list from the template, so here
        /// no item objects exist to be clicked.
        /// </summary>
        public virtual void Show() { if (IsActive() && IsInteractable()) _shown = true; }
        public virtual void Hide() => _shown = false;
        /// <summary>A user picking an item from the open list.</summary>
        public void Choose(int index) { Hide(); value = index; }
        public virtual void OnPointerClick(PointerEventData eventData) => Show();
        public virtual void OnSubmit(BaseEventData eventData) => Show();
        public virtual void OnCancel(BaseEventData eventData) => Hide();
    }

    public enum TouchScreenKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }

    // ---- layout ----
    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding { get; set; } = new RectOffset();
        public TextAnchor childAlignment { get; set; }
    }
    public class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }
        public bool childForceExpandWidth { get; set; } = true;
        public bool childForceExpandHeight { get; set; } = true;
        public bool childControlWidth { get; set; } = true;
        public bool childControlHeight { get; set; } = true;
    }
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class GridLayoutGroup : LayoutGroup
    {
        public enum Corner { UpperLeft, UpperRight, LowerLeft, LowerRight }
        public enum Axis { Horizontal, Vertical }
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }
        public Vector2 cellSize { get; set; } = new Vector2(100, 100);
        public Vector2 spacing { get; set; }
        public Corner startCorner { get; set; }
        public Axis startAxis { get; set; }
        public Constraint constraint { get; set; }
        public int constraintCount { get; set; } = 2;
    }
    public class LayoutElement : UIBehaviour
    {
        public bool ignoreLayout { get; set; }
        public float minWidth { get; set; } = -1;
        public float minHeight { get; set; } = -1;
        public float preferredWidth { get; set; } = -1;
        public float preferredHeight { get; set; } = -1;
        public float flexibleWidth { get; set; } = -1;
        public float flexibleHeight { get; set; } = -1;
    }
    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }
        public FitMode horizontalFit { get; set; }
        public FitMode verticalFit { get; set; }
    }
    public static class LayoutRebuilder
    {
        /// <summary>
        /// Empty in this stub: layout groups, layout elements and size fitters keep their settings,
        /// but no child is ever moved or resized, unlike Unity.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }
    /// <summary>
    /// Neither mask clips anything in this stub; in Unity, children outside the mask are cut off.
    /// </summary>
    public class Mask : UIBehaviour { public bool showMaskGraphic { get; set; } = true; }
    public class RectMask2D : UIBehaviour { }
    /// <summary>
    /// Stored only: nothing reads the reference resolution, and Canvas.scaleFactor stays 1 unless
    /// set. Unity's CanvasScaler sets the scale factor from the screen size.
    /// </summary>
    public class CanvasScaler : UIBehaviour { public Vector2 referenceResolution { get; set; } = new Vector2(1920, 1080); }
    public class GraphicRaycaster : UIBehaviour { }
    /// <summary>
    /// Empty in this stub; Unity's Outline and Shadow add offset copies of the mesh in effectColor.
    /// </summary>
    public class Outline : BaseMeshEffect { public Color effectColor { get; set; } public override void ModifyMesh(VertexHelper vh) { } }
    public class Shadow : BaseMeshEffect { public Color effectColor { get; set; } public override void ModifyMesh(VertexHelper vh) { } }

    // ---- meshes ----
    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Vector4 tangent;
        public Color32 color;
        public Vector4 uv0, uv1, uv2, uv3;
        public static UIVertex simpleVert => new UIVertex { color = new Color32(255, 255, 255, 255), normal = Vector3.back, tangent = new Vector4(1, 0, 0, -1) };
    }

    /// <summary>Collects the vertices and triangles a graphic would draw.</summary>
    public class VertexHelper : IDisposable
    {
        readonly List<UIVertex> _verts = new List<UIVertex>();
        readonly List<int> _indices = new List<int>();
        public int currentVertCount => _verts.Count;
        public int currentIndexCount => _indices.Count;
        public void Clear() { _verts.Clear(); _indices.Clear(); }
        public void PopulateUIVertex(ref UIVertex vertex, int i) => vertex = _verts[i];
        public void SetUIVertex(UIVertex vertex, int i) => _verts[i] = vertex;
        public void AddVert(Vector3 position, Color32 color, Vector2 uv0) => _verts.Add(new UIVertex { position = position, color = color, uv0 = uv0, normal = Vector3.back });
        public void AddVert(Vector3 position, Color32 color, Vector4 uv0) => _verts.Add(new UIVertex { position = position, color = color, uv0 = uv0, normal = Vector3.back });
        public void AddVert(UIVertex v) => _verts.Add(v);
        public void AddTriangle(int a, int b, int c) { _indices.Add(a); _indices.Add(b); _indices.Add(c); }
        public void AddUIVertexQuad(UIVertex[] verts) { int s = _verts.Count; _verts.AddRange(verts); AddTriangle(s, s + 1, s + 2); AddTriangle(s + 2, s + 3, s); }
        public void AddUIVertexTriangleStream(List<UIVertex> verts) { int s = _verts.Count; _verts.AddRange(verts); for (int i = 0; i < verts.Count; i++) _indices.Add(s + i); }
        public void GetUIVertexStream(List<UIVertex> stream) { stream.Clear(); stream.AddRange(_indices.Select(i => _verts[i])); }
        public void Dispose() { }
    }

    public interface IMeshModifier { void ModifyMesh(VertexHelper verts); }

    public abstract class BaseMeshEffect : UIBehaviour, IMeshModifier
    {
        public Graphic graphic => GetComponent<Graphic>();
        public abstract void ModifyMesh(VertexHelper vh);
        protected override void OnEnable() { base.OnEnable(); graphic?.SetVerticesDirty(); }
    }
}

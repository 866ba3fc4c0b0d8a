// Stand-in for the Unity engine, made for this project: UnityEngine.UI and UnityEngine.Events.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal abstract UnityEventBase Copy();
    }

    public class UnityEvent : UnityEventBase
    {
        private List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void Invoke()
        {
            foreach (UnityAction a in listeners.ToArray())
                try { a(); } catch (Exception e) { Debug.LogError(e.ToString()); }
        }
        internal override UnityEventBase Copy()
        {
            var copy = (UnityEvent)MemberwiseClone();
            copy.listeners = new List<UnityAction>(listeners);
            return copy;
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        private List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> a in listeners.ToArray())
                try { a(arg0); } catch (Exception e) { Debug.LogError(e.ToString()); }
        }
        internal override UnityEventBase Copy()
        {
            var copy = (UnityEvent<T0>)MemberwiseClone();
            copy.listeners = new List<UnityAction<T0>>(listeners);
            return copy;
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        private float _alpha = 1f, _fromAlpha = 1f, _toAlpha = 1f, _duration, _elapsed;
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
        // Прозрачность CanvasRenderer, которую меняет CrossFadeAlpha
        public float alpha { get { return _alpha; } }

        /// <summary>
        /// The ignoreTimeScale argument is ignored here, whereas Unity uses it to choose between
        /// scaled and unscaled time.
        /// </summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            _fromAlpha = _alpha; _toAlpha = alpha; _elapsed = 0f; _duration = duration;
            if (duration <= 0f) _alpha = alpha;
        }

        internal void Tick(float dt)
        {
            if (_alpha == _toAlpha) return;
            _elapsed += dt;
            _alpha = _elapsed >= _duration ? _toAlpha : _fromAlpha + (_toAlpha - _fromAlpha) * _elapsed / _duration;
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = string.Empty;
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;

        // Высота строк, на которые текст переносится в своём прямоугольнике; теги rich text не считаются
        public float preferredHeight
        {
            get
            {
                // Rough measure: each character counts as half the font size wide and each line as
                // 1.2 times the font size, while Unity measures real glyphs with the font.
                float charWidth = fontSize * 0.5f, width = rectTransform.rect.width;
                int perLine = Math.Max(1, (int)(width / charWidth)), lines = 0;
                foreach (string paragraph in Regex.Replace(text, "<[^>]*>", string.Empty).Split('\n'))
                {
                    int length = 0;
                    lines++;
                    foreach (string word in paragraph.Split(' '))
                    {
                        int add = length == 0 ? word.Length : word.Length + 1;
                        if (length > 0 && length + add > perLine) { lines++; length = word.Length; }
                        else length += add;
                    }
                }
                return lines * fontSize * 1.2f;
            }
        }
    }

    public class Outline : MonoBehaviour
    {
        public Color effectColor { get; set; }
    }

    public struct SpriteState
    {
        public Sprite pressedSprite { get; set; }
        public Sprite highlightedSprite { get; set; }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
        public SpriteState spriteState { get; set; }
        public Image image { get { return GetComponent<Image>(); } }
    }

    public class Button : Selectable
    {
        public UnityEvent onClick { get; private set; } = new UnityEvent();
    }

    public class Toggle : Selectable
    {
        private bool _isOn;
        public UnityEvent<bool> onValueChanged { get; private set; } = new UnityEvent<bool>();
        public bool isOn
        {
            get { return _isOn; }
            set { if (_isOn == value) return; _isOn = value; onValueChanged.Invoke(value); }
        }
    }

    public class Slider : Selectable
    {
        private float _value;
        public UnityEvent<float> onValueChanged { get; private set; } = new UnityEvent<float>();
        public float value
        {
            get { return _value; }
            // No clamping here, unlike Unity, which keeps the value between minValue and maxValue.
            set { if (_value == value) return; _value = value; onValueChanged.Invoke(value); }
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        private float _position;
        public UnityEvent<Vector2> onValueChanged { get; private set; } = new UnityEvent<Vector2>();
        public float verticalNormalizedPosition
        {
            // The value is stored as given, while Unity derives it from content and viewport
            // bounds; the event's x is always 0 here.
            get { return _position; }
            set { if (_position == value) return; _position = value; onValueChanged.Invoke(new Vector2(0, value)); }
        }
    }

    public class VerticalLayoutGroup : MonoBehaviour { }
}

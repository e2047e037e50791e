/*
 * Stand-in for the Unity engine (not Unity itself): the UI and event-system types the scripts use.
 * Nothing is drawn; each keeps the values set on it. The player program reads texts through its
 * inspector dump and sends pointer clicks itself.
 */
namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Image : Behaviour
    {
        public Color color = Color.white;
    }

    /// <summary> A value kept between minValue and maxValue. </summary>
    public class Slider : Behaviour
    {
        public float minValue;
        public float maxValue = 1f;
        [SerializeField] private float m_Value;

        public float value
        {
            get { return m_Value; }
            set { m_Value = Mathf.Clamp(value, minValue, maxValue); }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour { }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}

// Stand-in for UnityEngine.UI (Unity uGUI): graphics, selectables, slider and layout rebuild. Not the real library.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class CanvasScaler : UIBehaviour
    {
        public float matchWidthOrHeight { get; set; }
    }

    public abstract class Graphic : UIBehaviour
    {
        private Color m_Color = Color.white;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        private Sprite m_OverrideSprite;

        public Sprite sprite { get; set; }

        // As in Unity, reading overrideSprite gives the sprite shown: the override if set, else sprite.
        public Sprite overrideSprite
        {
            get { return m_OverrideSprite != null ? m_OverrideSprite : sprite; }
            set { m_OverrideSprite = value; }
        }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Slider : Selectable
    {
        private float m_Value;

        internal float minValue = 0f;
        internal float maxValue = 1f;
        internal readonly UnityEvent<float> onValueChanged = new UnityEvent<float>();

        public float value
        {
            get { return m_Value; }
            set
            {
                float clamped = Mathf.Clamp(value, minValue, maxValue);
                if (clamped == m_Value)
                {
                    return;
                }
                m_Value = clamped;
                onValueChanged.Invoke(clamped);
            }
        }
    }

    public interface ILayoutController
    {
        void SetLayoutHorizontal();

        void SetLayoutVertical();
    }

    public interface ILayoutSelfController : ILayoutController
    {
    }

    public class LayoutRebuilder
    {
        // Rebuilds at once: the active, enabled layout controllers on the rect's object set the
        // horizontal sizes, then the vertical ones, as Unity's layout pass does.
        public static void MarkLayoutForRebuild(RectTransform rect)
        {
            if (rect == null)
            {
                return;
            }
            var controllers = ExecuteEvents.Receivers<ILayoutController>(rect.gameObject);
            foreach (ILayoutController controller in controllers)
            {
                controller.SetLayoutHorizontal();
            }
            foreach (ILayoutController controller in controllers)
            {
                controller.SetLayoutVertical();
            }
        }
    }
}

// Stand-in for Unity UI (UnityEngine.UI): images and sliders kept as plain values.
namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Color color { get; set; } = new Color(1, 1, 1);
    }

    // A slider from 0 to 1, so its value and normalized value are the same.
    public class Slider : Behaviour
    {
        float current;

        public float value
        {
            get => current;
            set => current = Mathf.Clamp(value, 0, 1);
        }

        public float normalizedValue
        {
            get => value;
            set => this.value = value;
        }
    }
}

/*
 * Pulses a UI text's opacity once per pulseTime seconds while isEnabled is set, and holds it fully
 * opaque while it is not.
 */
using UnityEngine;
using UnityEngine.UI;

namespace pritatia.UI
{
    public class TextPulse : MonoBehaviour
    {
        public bool isEnabled = true;
        public Text text;
        public float pulseTime = 1.0f;

        void Update()
        {
            Color color = text.color;
            // Opacity runs 1 -> 0.25 -> 1 over each pulse.
            color.a = isEnabled ? 0.625f + 0.375f * Mathf.Cos(2 * Mathf.PI * Time.time / pulseTime) : 1.0f;
            text.color = color;
        }
    }
}

/*
 * Animates a UI Slider toward currentHealth at 50 units per second and shows the slider's
 * truncated value in a Text label. Other code sets currentHealth and previousHealth, and comparing
 * the two picks the direction.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace pritatia.UI
{
    public class HealthBar : MonoBehaviour
    {
        private Slider slider;

        public Text healthText;

        public int currentHealth;
        public int previousHealth;

        private bool losingHealth;

        // Use this for initialization
        void Start()
        {
            slider = GetComponent<Slider>();
            // Both health values start at the slider's maximum, so nothing animates until one of
            // them changes.
            currentHealth = previousHealth = (int)slider.maxValue;
        }

        // Update is called once per frame
        void Update()
        {
            // Falls only while the truncated value is above currentHealth; e.g. from 100 toward 75
            // at 60 FPS it moves about 0.83 per frame and stops once the value drops below 76.
            if (currentHealth < previousHealth && (int)slider.value > currentHealth)
            {
                slider.value -= 50f * Time.deltaTime;

                // Snaps onto the target when close, since frame-sized steps rarely land on it
                // exactly.
                if (Mathf.Approximately(slider.value, currentHealth))
                {
                    slider.value = currentHealth;
                }
            }

            else if (currentHealth > previousHealth && (int)slider.value < currentHealth)
            {
                slider.value += 50f * Time.deltaTime;

                if (Mathf.Approximately(slider.value, currentHealth))
                {
                    slider.value = currentHealth;
                }
            }

            healthText.text = ((int)slider.value).ToString();
        }

        /// <summary>
        /// Steps the slider down one unit per frame until it equals currentHealth, with
        /// losingHealth set while it runs.
        /// </summary>
        IEnumerator LoseHealth()
        {
            losingHealth = true;

            while (slider.value != currentHealth)
            {
                slider.value--;
                yield return new WaitForEndOfFrame();
            }

            losingHealth = false;
        }

        public void ResetHealthBar()
        {
            // Stops any running coroutine so it cannot keep moving the slider after the reset.
            StopAllCoroutines();

            currentHealth = previousHealth = (int)slider.maxValue;
            slider.value = slider.maxValue;
            losingHealth = false;
        }
    }
}

/*
 * Gives a decaying speed bonus with a visual trail. StartBoost sets Boost to the given value and
 * starts the particles and trail. Each frame Boosting lowers Boost linearly to zero over the
 * duration while shortening the trail along lengthCurve. EndBoost, reached when time runs out or
 * called directly, zeroes the boost and starts FadeTrail, which shrinks the trail and then
 * restores its saved width and length for the next boost.
 */
using System.Collections;
using UnityEngine;

namespace pritatia.game
{
    public class SpeedBoost : MonoBehaviour
    {
        public float boost;
        private float initBoost;
        private float decay;

        private float duration;

        private float trailLength;
        private Vector2 trailWidths;                // x = startWidth | y = endWidth
        private float trailFadeStep = 0.01f;

        public AnimationCurve lengthCurve;

        private float elapsed;

        private bool boostEnabled;
        private TrailRenderer trail;
        public ParticleSystem pSystem;

        // Use this for initialization
        void Start()
        {
            trail = GetComponentInChildren<TrailRenderer>();
            trail.enabled = false;
            // The trail's inspector length and widths are saved so FadeTrail can restore them
            // after shrinking them.
            trailLength = trail.time;
            trailWidths = new Vector2(trail.startWidth, trail.endWidth);
        }

        private void Update()
        {
            // Keys 6 and 5 start a 10-strength, 4-second boost and end it.
            if (Input.GetKeyDown(KeyCode.Alpha6))
            {
                StartBoost(10, 4);
            }

            if (Input.GetKeyDown(KeyCode.Alpha5))
            {
                EndBoost();
            }
            if (boostEnabled)
                Boosting();
        }

        public void StartBoost(float _boost, float _duration = 4)
        {
            pSystem.Play();
            // A fade still running from the last boost is stopped, and the width it took restored.
            StopAllCoroutines();
            trail.startWidth = trailWidths.x;
            trail.enabled = true;

            boostEnabled = true;
            duration = _duration;
            boost = _boost;
            initBoost = _boost;
            elapsed = 0;
        }

        public void Boosting()
        {
            if (elapsed < duration)
            {
                // Example: StartBoost(10, 4) after 1 second gives Boost 7.5 and a trail length of
                // lengthCurve(0.75).
                boost = Mathf.Lerp(initBoost, 0, elapsed / duration);
                trail.time = lengthCurve.Evaluate(1f - (elapsed / duration));
                elapsed += Time.deltaTime;
            }
            else
            {
                EndBoost();
            }
        }

        public void EndBoost()
        {
            if (pSystem.isPlaying)
                pSystem.Stop();

            StartCoroutine(FadeTrail());
            boost = 0;
            boostEnabled = false;
            elapsed = 0;
        }

        IEnumerator FadeTrail()
        {
            // Takes 0.01 off the start width and the length each frame until the length drops
            // below zero; a 0.5-second trail needs about 51 frames.
            while (trail.time >= 0)
            {
                trail.startWidth -= trailFadeStep;
                trail.time -= trailFadeStep;
                yield return new WaitForEndOfFrame();
            }
            trail.startWidth = trailWidths.x;
            trail.endWidth = trailWidths.y;
            trail.time = trailLength;
            trail.enabled = false;
        }

        #region Properties
        public float Boost
        {
            get
            {
                return boost;
            }
            set
            {
                boost = value;
            }
        }
        #endregion
    }
}

/*
 * Part of the stand-in for Unity's player: a plain placeholder for the sword's slash animation
 * clip, an asset that did not come with the scripts. When the Animator's Slash flag is raised the
 * clip plays for its length: the blade's trigger is switched on and thrust forward, and at the
 * end it is pulled back and switched off, and the clip's end event clears Sword.attacking.
 */
using pritatia.game;
using UnityEngine;

namespace Player
{
    public class SlashClip : MonoBehaviour
    {
        public float length = 0.4f;
        public float reach = 1f;
        private float elapsed = -1f;

        void LateUpdate()
        {
            Animator animator = GetComponent<Animator>();
            Collider blade = GetComponent<Collider>();
            if (elapsed < 0f)
            {
                if (!animator.GetBool("Slash")) return;
                elapsed = 0f;
                blade.enabled = true;
                transform.localPosition += new Vector3(0, 0, reach);
                return;
            }
            elapsed += Time.deltaTime;
            if (elapsed < length) return;
            transform.localPosition -= new Vector3(0, 0, reach);
            blade.enabled = false;
            GetComponent<Sword>().attacking = false;
            animator.SetBool("Slash", false);
            elapsed = -1f;
        }
    }
}

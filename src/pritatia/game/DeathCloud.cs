/*
 * Destroys this effect object once none of its child particle systems is playing, checking at the
 * end of each frame and giving up after 200 checks.
 */
using System.Collections;
using UnityEngine;

namespace pritatia.game
{
    public class DeathCloud : MonoBehaviour
    {
        void Start()
        {
            StartCoroutine(DestroyCloudObject());
        }
        IEnumerator DestroyCloudObject()
        {
            ParticleSystem[] pSystems = GetComponentsInChildren<ParticleSystem>();
            int failsafe = 0;

            // With no particle systems, or none playing at the first check, the object is
            // destroyed in its first frame.
            while (failsafe++ < 200)
            {
                bool done = true;
                foreach (ParticleSystem _ps in pSystems)
                {
                    if (_ps.isPlaying)
                    {
                        done = false;
                        break;
                    }
                }
                if (done)
                {
                    break;
                }
                yield return new WaitForEndOfFrame();
            }

            Destroy(gameObject);
        }
    }

}

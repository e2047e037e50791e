/*
 * Base component for the gun and sword: a type tag used by InventoryManager, armed and holstered
 * local poses, a preoccupied flag that blocks switching, and the armed state.
 */
using UnityEngine;

namespace pritatia.game
{
    public class Weapon : MonoBehaviour
    {
        [System.Serializable]
        public struct Positions
        {
            public Vector3 armedPos;
            /// <summary>
            /// Rotations are Euler angles in degrees, converted with Quaternion.Euler when a weapon
            /// is armed or holstered.
            /// </summary>
            public Vector3 armedRot;
            public Vector3 holsteredPos;
            public Vector3 holsteredRot;
        }
        
        public WeaponType type;
        public Positions positions;
        public bool preoccupied;
        protected bool armed;
        public bool Armed { get { return armed; } set { armed = value; } }
    }
}

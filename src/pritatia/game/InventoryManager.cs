/*
 * Tracks the player's weapons and which one is current. The constructor arms the gun and holsters
 * the sword, placing each in its stored local pose. The public SwitchWeapon toggles between the
 * gun and sword types and does nothing while the current weapon is preoccupied. The list holds at
 * most three weapons.
 */
using UnityEngine;
using System.Collections.Generic;

namespace pritatia.game
{
    public class InventoryManager
    {
        private Weapon current;
        public Weapon Current { get { return current; } }
        private Weapon previous;

        private List<Weapon> weapons = new List<Weapon>();
        private List<Gun> allGuns = new List<Gun>();
        /// <summary>
        /// Capacity of the weapons list, counting the two starting weapons.
        /// </summary>
        private int size = 3;

        public InventoryManager(Weapon _gun, Weapon _sword)
        {
            current = _gun;
            Arm(current);
            previous = _sword;
            Holster(previous);
            allGuns.Add(_gun as Gun);
            weapons.Add(current);
            weapons.Add(previous);
        }

        public void PickUpWeapon(Weapon _pickup)
        {
            // Duplicates and weapons beyond capacity are ignored without notice; an added weapon
            // is neither armed nor holstered here.
            if (!weapons.Contains(_pickup) && weapons.Count < size)
            {
                weapons.Add(_pickup);
            }
        }

        public void SwitchWeapon()
        {
            if (!current.preoccupied)
            {
                if (current.type == WeaponType.Gun)
                {
                    SwitchWeapon(WeaponType.Sword);
                }
                else if (current.type == WeaponType.Sword)
                {
                    SwitchWeapon(WeaponType.Gun);
                }
            }
        }

        /// <summary>
        /// The first weapon of the requested type in list order wins, and current and previous are
        /// swapped before the poses change; if no weapon matches, nothing changes.
        /// </summary>
        private void SwitchWeapon(WeaponType nextWeapon)
        {
            if (current.type == nextWeapon)
            {
                return;
            }
            bool weaponFound = false;
            foreach (Weapon weapon in weapons)
            {
                if (weapon.type == nextWeapon && !current.preoccupied)
                {

                    previous = current;
                    current = weapon;
                    weaponFound = true;
                    break;
                }
            }
            if (weaponFound)
            {
                Holster(previous);
                Arm(current);
            }
        }

        private void Arm(Weapon _weap)
        {
            _weap.Armed = true;
            // Poses are local, so they are relative to the weapon's parent, which is the player.
            _weap.transform.localPosition = _weap.positions.armedPos;
            _weap.transform.localRotation = Quaternion.Euler(_weap.positions.armedRot);
        }

        private void Holster(Weapon _weap)
        {
            _weap.Armed = false;
            _weap.transform.localPosition = _weap.positions.holsteredPos;
            _weap.transform.localRotation = Quaternion.Euler(_weap.positions.holsteredRot);
            // Assumes any weapon typed Sword is a Sword component, so its particles can be
            // stopped.
            if (_weap.type == WeaponType.Sword)
            {
                Sword s = _weap as Sword;
                s.StopParticles();
            }
        }
    }
}

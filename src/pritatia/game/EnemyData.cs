/*
 * EnemyData is a per-type stat sheet that SetEnemyData copies onto an Enemy and its melee and
 * ranged attack components. The + operator adds two sheets field by field, then clamps the result
 * to fixed caps, so repeated upgrades level off. EnemyDatabase keeps the base stats as properties
 * that return a new sheet on every access, plus static Advanced sheets. Init must run before
 * Advance, because Advance adds fixed increments to the Advanced sheets on matching rounds.
 */
using UnityEngine;
using pritatia.game;
using Wave = pritatia.game.RoundSystem.Wave;

namespace pritatia.game
{
    [System.Serializable]
    public class EnemyData
    {
        public EnemyTypes type;
        public int health;
        public int healthLoss;
        public float speed;
        public float boostPower;
        public float boostDur;
        public bool startBoost;
        public int damage1;
        public int damage2;
        public Vector2 knockback1;
        public Vector2 knockback2;
        public float cooldown;
        public Wave wave;
        public int index;

        public EnemyData()
        {
            // set default values
            type = EnemyTypes.NULL;
            health = 0;
            healthLoss = 0;
            speed = 0.0f;
            boostPower = 0.0f;
            boostDur = 0.0f;
            startBoost = false;
            damage1 = 0;
            damage2 = 0;
            knockback1 = Vector2.zero;
            knockback2 = Vector2.zero;
            cooldown = 0.0f;
            index = 0;
            wave = null;
        }

        /// <summary>
        /// Gives a zeroed sheet that records only the wave and index it belongs to.
        /// </summary>
        public EnemyData(Wave _wave, int _index)
        {
            // set default values
            type = EnemyTypes.NULL;
            health = 0;
            healthLoss = 0;
            speed = 0.0f;
            boostPower = 0.0f;
            boostDur = 0.0f;
            startBoost = false;
            damage1 = 0;
            damage2 = 0;
            knockback1 = Vector2.zero;
            knockback2 = Vector2.zero;
            cooldown = 0.0f;
            index = _index;
            wave = _wave;
        }

        public EnemyData(EnemyTypes _type, int _health, int _healthLoss, float _speed, float _boostPower, float _boostDur, bool _startBoost, int _damage1, int _damage2,
            Vector2 _knockback1, Vector2 _knockback2, float _cooldown, Wave _wave = null, int _index = 0)
        {
            type = _type;
            health = _health;
            healthLoss = _healthLoss;
            speed = _speed;
            boostPower = _boostPower;
            boostDur = _boostDur;
            startBoost = _startBoost;
            damage1 = _damage1;
            damage2 = _damage2;
            knockback1 = _knockback1;
            knockback2 = _knockback2;
            cooldown = _cooldown;
            index = _index;
            wave = _wave;
        }

        /// <summary>
        /// Copies every stat from data but takes wave and index from the arguments; the Vector2
        /// fields are structs, so later changes to data do not reach this sheet.
        /// </summary>
        public EnemyData(EnemyData data, Wave _wave, int _index)
        {
            type = data.type;
            health = data.health;
            healthLoss = data.healthLoss;
            speed = data.speed;
            boostPower = data.boostPower;
            boostDur = data.boostDur;
            startBoost = data.startBoost;
            damage1 = data.damage1;
            damage2 = data.damage2;
            knockback1 = data.knockback1;
            knockback2 = data.knockback2;
            cooldown = data.cooldown;
            index = _index;
            wave = _wave;
        }



        // static variables
        private static int healthLossThreshold = 15;
        /// <summary>
        /// healthLoss and cooldown have floors of 15 and 2.5; speed, each damage and each knockback
        /// axis have ceilings of 10, 150 and (15,12).
        /// </summary>
        private static int speedThreshold = 10;
        private static int damageThreshold = 150;
        private static Vector2 knockbackThreshold = new Vector2(15.0f, 12.0f);
        private static float cooldownThreshold = 2.5f;

        public void SetEnemyData(Enemy enemy)
        {
            enemy.health = health;
            enemy.normalHealthLoss = healthLoss;
            enemy.speed = speed;
            enemy.BoostPower = boostPower;
            enemy.BoostDur = boostDur;
            enemy.StartBoost = startBoost;
            enemy.Wave = wave;
            enemy.melee.damage = damage1;
            enemy.melee.knockbackForce = knockback1;
            // Melee is assumed always present, while ranged stats are written only when the enemy
            // has a ranged attack.
            if (enemy.ranged != null)
            {
                enemy.ranged.damage = damage2;
                enemy.ranged.knockbackForce = knockback2;
                enemy.ranged.cooldown = cooldown;
            }
        }

        /// <summary>
        /// Clamps only the capped fields, while health and the boost values grow without limit; for
        /// example, Wizard cooldown starts at 5.0, drops 0.25 per advance, reaches 2.5 after ten
        /// advances and then stays there.
        /// </summary>
        private static void ApplyThreshold(EnemyData data)
        {
            if (data.healthLoss < healthLossThreshold)
            {
                data.healthLoss = healthLossThreshold;
            }
            if (data.speed > speedThreshold)
            {
                data.speed = speedThreshold;
            }
            if (data.damage1 > damageThreshold)
            {
                data.damage1 = damageThreshold;
            }
            if (data.damage2 > damageThreshold)
            {
                data.damage2 = damageThreshold;
            }
            if (data.knockback1.x > knockbackThreshold.x)
            {
                data.knockback1.x = knockbackThreshold.x;
            }
            if (data.knockback1.y > knockbackThreshold.y)
            {
                data.knockback1.y = knockbackThreshold.y;
            }
            if (data.knockback2.x > knockbackThreshold.x)
            {
                data.knockback2.x = knockbackThreshold.x;
            }
            if (data.knockback2.y > knockbackThreshold.y)
            {
                data.knockback2.y = knockbackThreshold.y;
            }
            if (data.cooldown < cooldownThreshold)
            {
                data.cooldown = cooldownThreshold;
            }
        }

        public static EnemyData operator +(EnemyData ed1, EnemyData ed2)
        {
            // Type comes from ed1; startBoost, index and wave come from ed2, and every other field
            // is a sum.
            EnemyData ret = new EnemyData();

            if (ed1.type != ed2.type)
            {
                Debug.LogWarning("Adding Enemy data for enemies of different types!");
            }
            ret.type = ed1.type;
            ret.health = ed1.health + ed2.health;
            ret.healthLoss = ed1.healthLoss + ed2.healthLoss;
            ret.speed = ed1.speed + ed2.speed;
            ret.boostPower = ed1.boostPower + ed2.boostPower;
            ret.boostDur = ed1.boostDur + ed2.boostDur;
            ret.startBoost = ed2.startBoost;
            ret.boostPower = ed1.boostPower + ed2.boostPower;
            ret.damage1 = ed1.damage1 + ed2.damage1;
            ret.damage2 = ed1.damage2 + ed2.damage2;
            ret.knockback1 = ed1.knockback1 + ed2.knockback1;
            ret.knockback2 = ed1.knockback2 + ed2.knockback2;
            ret.cooldown = ed1.cooldown + ed2.cooldown;
            ret.index = ed2.index;
            ret.wave = ed2.wave;

            // Clamping happens on every addition, so a value pushed past a cap by one increment is
            // pulled back at once.
            ApplyThreshold(ret);
            return ret;
        }
    }

    public class EnemyDatabase
    {
        public static EnemyData AdvancedCommon;
        public static EnemyData AdvancedHeavy;
        public static EnemyData AdvancedWizard;

        /// <summary>
        /// Each get builds a new sheet, so callers can edit the result without changing the base
        /// stats.
        /// </summary>
        public static EnemyData Common
        {
            get
            {
                return new EnemyData(EnemyTypes.Common, 100, 25, 6.0f, 10.0f, 4.0f, true, 15, 0, new Vector2(2.0f, 2.0f), Vector2.zero, 0.0f);
            }
        }
        public static EnemyData Heavy
        {
            get
            {
                return new EnemyData(EnemyTypes.Heavy, 1000, 25, 4.0f, 6.0f, 8.0f, true, 60, 0, new Vector2(3.0f, 6.0f), Vector2.zero, 0.0f);
            }
        }
        public static EnemyData Wizard
        {
            get
            {
                return new EnemyData(EnemyTypes.Wizard, 75, 25, 3.0f, 10.0f, 6.0f, true, 1, 40, new Vector2(8.0f, 4.0f), new Vector2(10.0f, 5.0f), 5.0f);
            }
        }

        public static void Init()
        {
            // The base sheets have a null wave and index 0, so the Advanced copies start with
            // those as well.
            AdvancedCommon = new EnemyData(Common, Common.wave, Common.index);
            AdvancedHeavy = new EnemyData(Heavy, Heavy.wave, Heavy.index);
            AdvancedWizard = new EnemyData(Wizard, Wizard.wave, Wizard.index);
        }

        /// <summary>
        /// Returns whether the stats changed; round 10 with the default every of 5 advances, round
        /// 12 does not, round 0 also matches, and an every of 0 throws DivideByZeroException.
        /// </summary>
        public static bool Advance(int roundNum, int every = 5)
        {
            if (roundNum % every == 0)
            {
                // Each += builds a new sheet through the operator and rebinds the static field;
                // Common speed goes from 6 up by 0.5 per advance and reaches the cap of 10 after
                // eight advances.
                AdvancedCommon += new EnemyData(EnemyTypes.NULL, 50, 0, 0.5f, 1.0f, 0.2f, true, 5, 0, Vector2.zero, Vector2.zero, 0.0f);
                AdvancedHeavy += new EnemyData(EnemyTypes.NULL, 0, -1, 0.25f, 0.1f, 0.5f, true, 10, 0, new Vector2(0.2f, 0.05f), Vector2.zero, 0.0f);
                AdvancedWizard += new EnemyData(EnemyTypes.NULL, 25, -5, 0.5f, 1.0f, 0.25f, true, 0, 10, new Vector2(0.25f, 0.0f), new Vector2(0.25f, 0.25f), -0.25f);
                return true;
            }

            return false;
        }
    }
}

/*
 * The engine stand-in's physics as the scripts use it: bullets and hurt boxes landing through
 * triggers, a rigidbody landing on the floor and jumping, sensor rays, the view frustum and the
 * gun's laser cast. Each scene is built from the player program's own prefabs and settings.
 */
using System.Reflection;
using Player;
using pritatia.game;
using pritatia.NEAT;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test builds its scene in a SceneRunner callback, which assigns the locals that are read
    /// once the frames have run. SceneRunner sets GroupTraining back to false before each scene.
    /// </summary>
    public class PhysicsTests
    {
        /// <summary> An enemy aimed at the given target: in group training Enemy leaves its target to the caller. </summary>
        private static Enemy SpawnEnemy(Vector3 position, Transform target)
        {
            Global.GroupTraining = true;
            // Instantiate returns an Object, so it is cast to GameObject. The Enemy component is
            // searched for among the children as well as the root.
            GameObject root = (GameObject)Object.Instantiate(Prefabs.Enemy(EnemyTypes.Common, null), position, Quaternion.identity);
            Enemy enemy = root.GetComponentInChildren<Enemy>();
            enemy.Target = target;
            return enemy;
        }

        [Fact]
        public void PlayerBulletHittingAnEnemyLowersItsHealth()
        {
            Enemy enemy = null;
            new SceneRunner(() =>
            {
                Prefabs.Arena();
                enemy = SpawnEnemy(new Vector3(0, 0, 10), null);
                // With movement off, the enemy stays at z 10, in the bullet's path.
                enemy.canMove = false;
                Bullet bullet = ((GameObject)Object.Instantiate(Prefabs.Bullet(false), new Vector3(0, 1, 0), Quaternion.identity)).GetComponent<Bullet>();
                // The bullet flies from (0, 1, 0) toward (0, 1, 20), so it passes the enemy at z
                // 10 within the 30 frames.
                bullet.Target = new Vector3(0, 1, 20);
                enemy.Target = bullet.transform;
            }).Play(30);
            Assert.Equal(75, enemy.health);
        }

        [Fact]
        public void EnemyMeleeHurtBoxCostsThePlayerHealthAndKnocksItBack()
        {
            PlayerController player = null;
            new SceneRunner(() =>
            {
                Prefabs.Arena();
                player = Prefabs.Player(new Vector3(0, 1, 0), Prefabs.GameMaster());
                // The enemy stands 1.8 ahead along z, so a knockback away from it shows as the
                // player's z falling below -0.2.
                Enemy enemy = SpawnEnemy(new Vector3(0, 0, 1.8f), player.transform);
                enemy.canMove = false;
                enemy.melee.damage = 20;
                enemy.melee.knockbackForce = new Vector2(2, 2);
            }).Play(20);
            Assert.Equal(280, player.health);
            Assert.True(player.transform.position.z < -0.2f, "pushed away from the enemy: " + player.transform.position);
        }

        [Fact]
        public void PlayerDroppedOnTheFloorLandsAndJumpsOnlyFromIt()
        {
            PlayerController player = null;
            SceneRunner run = new SceneRunner(() =>
            {
                Prefabs.Arena();
                // The player is dropped from y 4, and the 60 frames let it fall and settle near y
                // 1.
                player = Prefabs.Player(new Vector3(0, 4, 0), Prefabs.GameMaster());
            });
            run.Play(60);
            Assert.InRange(player.transform.position.y, 0.95f, 1.05f);
            // Events name absolute frame numbers: after 60 frames the jump is keyed to frame 61,
            // and the next one to 71.
            run.Play(10, "61:Space");
            float top = player.transform.position.y;
            Assert.True(top > 1.5f, "jumped to " + top);
            // The second Space comes right after the ten frames of the first jump, while the
            // player is still in the air. The height must not rise more than 0.5 above top.
            run.Play(5, "71:Space");
            Assert.True(player.transform.position.y < top + 0.5f, "no second jump in the air");
        }

        [Fact]
        public void SensorRayReportsTheDistanceToATerrainWall()
        {
            CompanionSensory sensory = null;
            SceneRunner run = new SceneRunner(() =>
            {
                // The box is 1 deep and centred at z 10.5, so its near face lies at z 10, 10 units
                // ahead of the body at z 0.
                GameObject wall = Build.Obj("Wall", null, new Vector3(0, 1, 10.5f), "Terrain");
                Build.Box(wall, new Vector3(20, 3, 1));
                GameObject body = Build.Obj("CompanionNEAT", null, new Vector3(0, 1, 0), "Player");
                CompanionNEAT companion = body.AddComponent<CompanionNEAT>();
                // The companion is disabled. The sensory only needs the reference to it.
                companion.enabled = false;
                sensory = Build.Obj("Sensory", body.transform).AddComponent<CompanionSensory>();
                sensory.companion = companion;
                sensory.raysParent = Build.Obj("Rays", body.transform);
                sensory.sensoryType = CompanionSensory.SensoryType.Arc;
                sensory.mask = LayerMask.GetMask("Terrain");
            });
            // One frame runs before Initialise(5), and one after it, so the rays cast.
            run.Play(1);
            sensory.Initialise(5);
            run.Play(1);
            // Of five rays, index 2 reads the 10 units to the wall's face, while ray 0 reads 0.
            Assert.InRange(sensory.Hits[2], 9.9f, 10.1f);
            Assert.Equal(0f, sensory.Hits[0]);
        }

        [Fact]
        public void CompanionViewSeesTheEnemyInFrontAndNotTheOneBehind()
        {
            CompanionView view = null;
            Enemy front = null, behind = null;
            new SceneRunner(() =>
            {
                GameObject body = Build.Obj("Companion", null, new Vector3(0, 1, 0), "Player");
                GameObject eye = Build.Obj("View", body.transform);
                eye.AddComponent<Camera>();
                view = eye.AddComponent<CompanionView>();
                // Both enemies aim at the body: one 12 ahead and slightly to the side, the other 6
                // behind.
                front = SpawnEnemy(new Vector3(2, 0, 12), body.transform);
                behind = SpawnEnemy(new Vector3(0, 0, -6), body.transform);
                front.canMove = behind.canMove = false;
            }).Play(3);
            Assert.Same(front, view.Closest);
            Assert.DoesNotContain(behind, view.seen);
        }

        [Fact]
        public void GunLaserCastStopsOnTerrainOnly()
        {
            PlayerController player = null;
            SceneRunner run = new SceneRunner(() =>
            {
                // This scene has no arena. The enemy at z 5 stands between the player and the
                // wall, whose near face is at z 14.5.
                player = Prefabs.Player(new Vector3(0, 1, 0), Prefabs.GameMaster());
                SpawnEnemy(new Vector3(0, 0, 5), player.transform).canMove = false;
                Build.Box(Build.Obj("FarWall", null, new Vector3(0, 1, 15), "Terrain"), new Vector3(10, 3, 1));
            });
            run.Play(1);
            Gun gun = player.GetComponentInChildren<Gun>();
            // PositionLaserHit is private, so it is invoked by reflection with a forward ray from
            // the player's position.
            typeof(Gun).GetMethod("PositionLaserHit", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(gun, new object[] { new Ray(new Vector3(0, 1, 0), Vector3.forward) });
            // A log entry naming FarWall shows that the cast passed the enemy at z 5 and stopped
            // on the terrain wall.
            Assert.Contains("] FarWall", run.Log);
        }
    }
}

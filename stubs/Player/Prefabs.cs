/*
 * Part of the stand-in for Unity's player: the pieces that the game's scenes share (shared/SCENES.md),
 * built in code as their prefabs would be: floor and walls, GameMaster with its canvas, the
 * player, bullets, the three enemies with their attacks, fireballs, spawners, the round system and
 * the death cloud. Enemies' visual front is their -z side: Enemy.LockOnPlayer turns their +z away
 * from the target, so their melee reach and sensors sit on -z.
 */
using System.Collections.Generic;
using pritatia.game;
using pritatia.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static class Prefabs
    {
        public const float ArenaHalf = 25f;

        /// <summary> A 50 by 50 floor with its top at y = 0, walled on four sides (under parent when given). </summary>
        public static GameObject Arena(Transform parent = null)
        {
            GameObject floor = Build.Obj("Floor", parent, new Vector3(0, -0.5f, 0), "Terrain_FLOOR");
            Build.Box(floor, new Vector3(ArenaHalf * 2, 1, ArenaHalf * 2));
            Vector3[] walls = { new Vector3(ArenaHalf, 1.5f, 0), new Vector3(-ArenaHalf, 1.5f, 0), new Vector3(0, 1.5f, ArenaHalf), new Vector3(0, 1.5f, -ArenaHalf) };
            for (int i = 0; i < walls.Length; i++)
            {
                GameObject wall = Build.Obj("Wall" + i, parent, walls[i], "Terrain");
                Build.Box(wall, i < 2 ? new Vector3(1, 3, ArenaHalf * 2) : new Vector3(ArenaHalf * 2, 3, 1));
            }
            return floor;
        }

        /// <summary> GameMaster and the canvas that holds the scene's images and texts. </summary>
        public static Canvas GameMaster()
        {
            Canvas canvas = Build.Obj("Canvas", null, Vector3.zero, "UI").AddComponent<Canvas>();
            GameMaster gm = Build.Obj("GameMaster").AddComponent<GameMaster>();
            gm.canvas = canvas;
            gm.spawners = new EnemySpawner[0];
            return canvas;
        }

        public static HealthBar HealthBar(string name, Transform canvas, int max)
        {
            GameObject go = Build.Obj(name, canvas);
            Slider slider = go.AddComponent<Slider>();
            slider.maxValue = max;
            slider.value = max;
            HealthBar bar = go.AddComponent<HealthBar>();
            bar.healthText = Build.Label("HealthText", go.transform, max.ToString());
            go.AddComponent<Image>();
            return bar;
        }

        /// <summary> The look shared by the player and the companions: body, feet trigger, head, gun, sword, stun and heal effects. </summary>
        public static GameObject Fighter(string name, Vector3 position, GameObject bullet, out Gun gun, out Sword sword)
        {
            GameObject root = Build.Obj(name, null, position, "Player");
            Build.Body(root, 1f);
            Build.Box(Build.Obj("Body", root.transform), new Vector3(1, 2, 1));
            // Overlaps the floor while standing, so leaving it tells PlayerController it is airborne.
            Build.Box(Build.Obj("Feet", root.transform, new Vector3(0, -1, 0)), new Vector3(0.9f, 0.3f, 0.9f), true);
            Build.Obj("Head", root.transform, new Vector3(0, 0.7f, 0));

            GameObject gunObj = Build.Obj("Gun", root.transform, new Vector3(0.4f, 0.3f, 0.5f));
            gun = gunObj.AddComponent<Gun>();
            gun.type = WeaponType.Gun;
            gun.positions = new Weapon.Positions
            {
                armedPos = new Vector3(0.4f, 0.3f, 0.5f),
                holsteredPos = new Vector3(0.4f, -0.3f, -0.3f),
                holsteredRot = new Vector3(90, 0, 0)
            };
            gun.barrel = Build.Obj("Barrel", gunObj.transform, new Vector3(0, 0, 0.6f));
            gun.bulletBase = bullet;
            gun.playerTransform = root.transform;
            Build.Obj("GunModel", gunObj.transform).AddComponent<Animator>();
            Build.Particles("LaserHit", gunObj.transform);

            GameObject swordObj = Build.Obj("Sword", root.transform, new Vector3(0, 0.3f, -0.6f));
            sword = swordObj.AddComponent<Sword>();
            sword.type = WeaponType.Sword;
            sword.positions = new Weapon.Positions
            {
                armedPos = new Vector3(0.5f, 0.2f, 0.6f),
                holsteredPos = new Vector3(0, 0.3f, -0.6f),
                holsteredRot = new Vector3(0, 0, 45)
            };
            swordObj.AddComponent<Animator>();
            BoxCollider blade = Build.Box(swordObj, new Vector3(1.5f, 1f, 1.5f), true);
            blade.enabled = false;
            swordObj.AddComponent<SlashClip>();
            sword.pSystems = new[] { Build.Particles("SwordParticles", swordObj.transform) };

            GameObject stunned = Build.Obj("Stunned", root.transform, new Vector3(0, 1.3f, 0));
            stunned.SetActive(false);
            Build.Particles("HealthUp", root.transform);
            return root;
        }

        /// <summary> Wires the fields every PlayerController (player or companion) reads. </summary>
        public static void Wire(PlayerController pc, HealthBar bar)
        {
            pc.stunned = pc.transform.FindChild("Stunned").gameObject;
            pc.healthUp = pc.transform.FindChild("HealthUp").GetComponent<ParticleSystem>();
            pc.healthbar = bar;
        }

        /// <summary> The player, named "Player", with the camera rig that turns it. </summary>
        public static PlayerController Player(Vector3 position, Canvas canvas)
        {
            Gun gun;
            Sword sword;
            GameObject root = Fighter("Player", position, Bullet(false), out gun, out sword);
            PlayerController pc = root.AddComponent<PlayerController>();
            Wire(pc, HealthBar("PlayerHealth", canvas.transform, 300));

            Camera third = Build.Cam("MainCamera", null, position + new Vector3(0, 3, -8), new Vector3(15, 0, 0), "MainCamera");
            Camera first = Build.Cam("FirstPersonCamera", root.transform.FindChild("Head"), Vector3.zero, Vector3.zero);
            first.enabled = false;
            CameraController rig = third.gameObject.AddComponent<CameraController>();
            rig.cameraTarget = root;
            rig.playerHead = root.transform.FindChild("Head").gameObject;
            rig.gun = gun.gameObject;
            SetPrivate(rig, "thirdPerson", third);
            SetPrivate(rig, "firstPersion", first);
            gun.camera = third;
            return pc;
        }

        /// <summary> A serialized private field, as the inspector would set it. </summary>
        public static void SetPrivate(object target, string field, object value)
        {
            target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
        }

        /// <summary> The player's bullet, or the companions' (CompanionBullet), on Default: no fighter, so enemy detectors do not meet it. </summary>
        public static GameObject Bullet(bool companion)
        {
            GameObject root = Build.Obj(companion ? "CompanionBullet" : "Bullet", null, Vector3.zero, "Default");
            if (companion) root.AddComponent<CompanionBullet>(); else root.AddComponent<Bullet>();
            Build.Sphere(root, 0.25f, true);
            Build.Body(root, 1f, true);
            GameObject effects = Build.Obj("Effects", root.transform);
            Build.Particles("ExplosionParticle", effects.transform);
            Build.Particles("VerticalParticle", effects.transform);
            Build.Particles("HorizontalParticle", effects.transform);
            return Build.Prefab(root);
        }

        public static GameObject Fireball()
        {
            GameObject root = Build.Obj("Fireball", null, Vector3.zero, "Enemy_RANGED_ATTACK");
            Fireball fb = root.AddComponent<Fireball>();
            fb.speed = 12f;
            Build.Sphere(root, 0.4f, true).enabled = false;
            Build.Body(root, 1f, true);
            fb.fireballParticles = new List<ParticleSystem> { Build.Particles("FlightParticle", Build.Obj("Flight", root.transform).transform) };
            fb.explosionParticles = new List<ParticleSystem> { Build.Particles("ExplosionParticle", Build.Obj("Explosion", root.transform).transform) };
            Build.Sphere(Build.Obj("Sensor", root.transform, Vector3.zero, "Enemy_SENSOR"), 0.4f, true);
            return Build.Prefab(root);
        }

        /// <summary> An enemy: root with the Rigidbody, a body child with Enemy and its parts. </summary>
        public static GameObject Enemy(EnemyTypes type, GameObject fireball)
        {
            bool heavy = type == EnemyTypes.Heavy;
            GameObject root = Build.Obj(type.ToString(), null, Vector3.zero, "Enemy_BASE");
            Build.Body(root, heavy ? 6f : 3f);
            GameObject body = Build.Obj("Body", root.transform, new Vector3(0, 1, 0));
            Build.Particles("SeenParticle", body.transform, new Vector3(0, 1.3f, 0));
            Enemy enemy = body.AddComponent<Enemy>();
            body.AddComponent<Animator>();
            Build.Box(body, heavy ? new Vector3(1.4f, 2, 1.4f) : new Vector3(1, 2, 1));
            enemy.health = heavy ? 200 : 100;

            BodyCoords coords = body.AddComponent<BodyCoords>();
            SetPrivate(coords, "bodyParts", new[] {
                Build.Obj("Head", body.transform, new Vector3(0, 0.8f, 0)).transform,
                Build.Obj("Torso", body.transform).transform,
                Build.Obj("Back", body.transform, new Vector3(0, 0.2f, 0.5f)).transform });
            SetPrivate(enemy, "coordinates", coords);

            GameObject meleeObj = Build.Obj("Melee", body.transform, new Vector3(0, 0, -1), "Enemy_ATTACK");
            EnemyMelee melee = meleeObj.AddComponent<EnemyMelee>();
            Build.Box(meleeObj, Vector3.one, true);
            melee.attackRange = 1f;
            melee.attackSpeed = heavy ? 0.8f : 0.5f;
            melee.attackSize = 1.5f;
            melee.hitStun = heavy ? 0.75f : 0.5f;
            // The detector covers the resting hurt box at full body height, so whatever it sees the
            // swing reaches from its first frame.
            GameObject detectorObj = Build.Obj("Detector", meleeObj.transform, Vector3.zero, "Ignore Raycast");
            melee.detector = detectorObj.AddComponent<Detector>();
            Build.Box(detectorObj, new Vector3(1, 2, 1), true);
            Build.Particles("MeleeParticles", meleeObj.transform);
            enemy.melee = melee;

            GameObject boostObj = Build.Obj("Boost", body.transform);
            SpeedBoost boost = boostObj.AddComponent<SpeedBoost>();
            boost.lengthCurve = AnimationCurve.Linear(0, 0, 1, 0.5f);
            boost.pSystem = Build.Particles("BoostParticles", boostObj.transform);
            TrailRenderer trail = Build.Obj("Trail", boostObj.transform).AddComponent<TrailRenderer>();
            trail.time = 0.5f;

            Build.Sphere(Build.Obj("Sensor", body.transform, Vector3.zero, "Enemy_SENSOR"), 0.75f, true);

            if (type == EnemyTypes.Wizard)
            {
                EnemyRanged ranged = Build.Obj("Staff", body.transform, new Vector3(0.4f, 0.5f, -0.8f)).AddComponent<EnemyRanged>();
                ranged.fireballPrefab = fireball;
                ranged.wizard = enemy;
                enemy.ranged = ranged;
            }
            return Build.Prefab(root);
        }

        /// <summary> A spawner with four pads, fed the enemy prefabs in EnemyTypes order. </summary>
        public static EnemySpawner Spawner(string name, Vector3 position, List<GameObject> enemies, List<GameObject> spawnEffects)
        {
            GameObject go = Build.Obj(name, null, position);
            EnemySpawner spawner = go.AddComponent<EnemySpawner>();
            spawner.IsEnabled = false;
            Vector3[] pads = { new Vector3(-6, 0, 0), new Vector3(6, 0, 0), new Vector3(-2, 0, 3), new Vector3(2, 0, 3) };
            for (int i = 0; i < pads.Length; i++) Build.Obj("Pad" + i, go.transform, pads[i]);
            spawner.enemyPrefabs = enemies;
            spawner.spawnPSystems = spawnEffects;
            return spawner;
        }

        public static List<GameObject> EnemyPrefabs()
        {
            GameObject fireball = Fireball();
            return new List<GameObject> { Enemy(EnemyTypes.Common, fireball), Enemy(EnemyTypes.Heavy, fireball), Enemy(EnemyTypes.Wizard, fireball) };
        }

        public static List<GameObject> SpawnEffects()
        {
            List<GameObject> list = new List<GameObject>();
            foreach (string name in new[] { "SpawnCommon", "SpawnHeavy", "SpawnWizard" })
                list.Add(Build.Prefab(Build.Particles(name, null).gameObject));
            return list;
        }

        /// <summary> The round banner: RoundSystemUI with its pulsing text. </summary>
        public static RoundSystemUI RoundBanner(Canvas canvas)
        {
            RoundSystemUI ui = Build.Obj("RoundSystemUI", canvas.transform).AddComponent<RoundSystemUI>();
            ui.roundText = Build.Label("RoundText", ui.transform);
            ui.roundTextPulse = ui.roundText.gameObject.AddComponent<TextPulse>();
            ui.roundTextPulse.text = ui.roundText;
            return ui;
        }

        /// <summary> The round system, its banner on the canvas and one spawner per position. </summary>
        public static RoundSystem Rounds(Canvas canvas, params Vector3[] spawnerPositions)
        {
            RoundSystemUI ui = RoundBanner(canvas);
            List<GameObject> enemies = EnemyPrefabs();
            List<GameObject> effects = SpawnEffects();
            for (int i = 0; i < spawnerPositions.Length; i++)
                Spawner("EnemySpawner" + i, spawnerPositions[i], enemies, effects);
            RoundSystem rounds = Build.Obj("RoundSystem").AddComponent<RoundSystem>();
            rounds.UI = ui;
            return rounds;
        }

        /// <summary>
        /// The companion's on-screen controls: "ButtonUI" with one button per controller action
        /// (each lit through the Image on its first child) and "Marker", the virtual mouse.
        /// </summary>
        public static void CompanionUI(Canvas canvas)
        {
            GameObject buttons = Build.Obj("ButtonUI", canvas.transform);
            string[] names = { "Left", "Right", "Up", "Down", "Jump", "Fire" };
            foreach (string name in names)
                Build.Obj("Light", Build.Obj(name, buttons.transform).transform).AddComponent<Image>();
            Build.Obj("Marker", canvas.transform).AddComponent<Image>();
        }

        /// <summary> Resources/Prefabs/ParticleSystems/DeathCloud. </summary>
        public static GameObject DeathCloud()
        {
            GameObject root = Build.Obj("DeathCloud");
            root.AddComponent<DeathCloud>();
            Build.Particles("Cloud", root.transform);
            return Build.Prefab(root);
        }
    }
}

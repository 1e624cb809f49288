using System;
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    /// <summary>The prefabs Resources loads: blank placeholders carrying the game's component, named as the data names them.</summary>
    public static class Prefabs
    {
        public static void Register()
        {
            // Block_<value>: towers 2..2048 (the tower table), zombie blocks -2..-1024 (merged zombies stop below half the max tower), 0 the ruined building.
            for (int value = 2; value <= 2048; value *= 2)
            {
                int v = value;
                Engine.RegisterAsset("Prefabs/Block/Block_" + v, () => Block<Block>("Block_" + v));
                if (v <= 1024) Engine.RegisterAsset("Prefabs/Block/Block_-" + v, () => Block<Block>("Block_-" + v));
            }
            Engine.RegisterAsset("Prefabs/Block/Block_0", () => Block<DestoryBuildingBlock>("Block_0"));

            // Zombie prefabs as CSV/rawZombieData names them.
            RuntimeAnimatorController zombie = Animators.Zombie(false);
            Zombie<Zombie>("Zombie_Normal", zombie);
            Zombie<Zombie>("Zombie_Runner", zombie);
            Zombie<Zombie>("Zombie_Fat", zombie);
            Zombie<Zombie>("Zombie_Gold", zombie);
            Zombie<Zombie>("Zombie_Hammer", zombie);
            Zombie<ExploderZombie>("ExploderZombie", Animators.Zombie(true));
            Zombie<InfectedTruck>("InfectedTruck_IceCream", zombie);
            Zombie<ZombieNPC>("ZombieNPC_Outer", zombie);
            Zombie<InfectedZombie>("InfectedZombie", zombie);
            Zombie<DropZombie>("DropZombie_Airborne_Crawler", Animators.DropZombie());
        }

        // Each tower's bullet, as its name says: Guard Post a rifle, Crossbow Tower bolts, Knife and Axe Towers thrown blades, Cannon Tower
        // cannon balls, Shotgun Tower shot, Missile Tower missiles, Laser Tower a beam, the Fortress its Vulcan gun.
        private static readonly Dictionary<int, Type> Bullets = new Dictionary<int, Type>
        {
            [8] = typeof(BulletGuard), [16] = typeof(BulletCrowbow), [32] = typeof(BulletKnife), [64] = typeof(BulletAxe), [128] = typeof(BulletCannon),
            [256] = typeof(BulletShotgun), [512] = typeof(BulletMissile), [1024] = typeof(BulletLaser), [2048] = typeof(BulletBalkan),
        };

        private static RuntimeAnimatorController tower;

        /// <summary>A blank object carrying T, its fields filled as a prefab's are (placeholders under it).</summary>
        internal static GameObject Carrying<T>(string name) where T : Component
        {
            GameObject go = new GameObject(name);
            go.AddComponent<T>();
            Wiring.Wire(new[] { go });
            return go;
        }

        private static GameObject Block<T>(string name) where T : Block
        {
            GameObject go = Carrying<T>(name);
            T block = go.GetComponent<T>();
            // The plate takes its material by stage: Stage_01, Stage_02, Stage_03 (and the others).
            block.materialList = new List<Material> { Plate("stage01"), Plate("stage02"), Plate("stage03") };
            // The attacker on top: its Attack clip sends the fire event the tower shoots at; the shot leaves from above it.
            block.attackerModel.AddComponent<Animator>().runtimeAnimatorController = tower ?? (tower = Animators.Tower());
            block.attackerModel.AddComponent<TowerAnimationEvent>();
            block.attackStartPoint.transform.localPosition = Vector3.up;
            if (Bullets.TryGetValue(int.Parse(name.Substring("Block_".Length)), out Type kind))
            {
                GameObject bullet = Engine.MarkAsset(new GameObject(kind.Name));
                bullet.AddComponent(kind);
                Wiring.Wire(new[] { bullet });
                block.bulletPrefabSample = bullet.GetComponent<Bullet>();
            }
            return go;
        }

        internal static Material Plate(string name) { return new Material(Shader.Find("Standard")) { name = name }; }

        /// <summary>A zombie: its model carries the animator (with ZombieAnimationEvent, the clip events' relay) and the body the bullets
        /// aim at, the health bar rides above; the outer zombie's ZombieAnimationController hears its blows. A truck's smoke is made as it crashes.</summary>
        private static void Zombie<T>(string name, RuntimeAnimatorController controller) where T : TransformBehaviour
        {
            Engine.RegisterAsset("Prefabs/Zombie/" + name, () =>
            {
                GameObject go = new GameObject(name);
                T zombie = go.AddComponent<T>();
                GameObject model = Child(go, "Model", Vector3.zero);
                GameObject body = Child(model, "Body", Vector3.up * 0.6f);
                Animator animator = model.AddComponent<Animator>();
                animator.runtimeAnimatorController = controller;
                model.AddComponent<ZombieAnimationEvent>();
                if (zombie is Zombie z)
                {
                    z.characterModel = model;
                    z.characterModelBody = body;
                    z.animator = animator;
                    z.heathBar = Child(go, "HealthBar", Vector3.up * 1.8f);
                }
                if (zombie is DropZombie d)
                {
                    d.characterModel = model;
                    d.characterModelBody = body;
                    d.animator = animator;
                }
                if (zombie is InfectedTruck || zombie is InfectedZombie) Wiring.LeaveEmpty(zombie, "fireEffect");
                if (zombie is ZombieNPC) Wiring.LeaveEmpty(go.AddComponent<ZombieAnimationController>(), "animator");
                Wiring.Wire(new[] { go });
                return go;
            });
        }

        private static GameObject Child(GameObject parent, string name, Vector3 at)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            go.transform.localPosition = at;
            return go;
        }
    }
}

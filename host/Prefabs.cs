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
            Zombie<Zombie>("Zombie_Normal");
            Zombie<Zombie>("Zombie_Runner");
            Zombie<Zombie>("Zombie_Fat");
            Zombie<Zombie>("Zombie_Gold");
            Zombie<Zombie>("Zombie_Hammer");
            Zombie<ExploderZombie>("ExploderZombie");
            Zombie<InfectedTruck>("InfectedTruck_IceCream");
            Zombie<ZombieNPC>("ZombieNPC_Outer");
            Zombie<InfectedZombie>("InfectedZombie");
            Zombie<DropZombie>("DropZombie_Airborne_Crawler");
        }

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
            // The plate takes its material by stage: Stage_01, Stage_02, Stage_03 (and the others).
            go.GetComponent<T>().materialList = new List<Material> { Plate("stage01"), Plate("stage02"), Plate("stage03") };
            return go;
        }

        internal static Material Plate(string name) { return new Material(Shader.Find("Standard")) { name = name }; }

        private static void Zombie<T>(string name) where T : Component
        {
            Engine.RegisterAsset("Prefabs/Zombie/" + name, () => Carrying<T>(name));
        }
    }
}

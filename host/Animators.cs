using UnityEngine;

namespace Host
{
    /// <summary>The placeholder animator controllers: the states the game plays by name, their clip lengths, and the clip events and
    /// state machine behaviours its receivers wait for.</summary>
    internal static class Animators
    {
        /// <summary>A tower's attacker: Attack sends FireAnimationEffect (TowerAnimationEvent hands it to the Block, which then shoots), then idles.</summary>
        internal static RuntimeAnimatorController Tower()
        {
            RuntimeAnimatorController c = new RuntimeAnimatorController { name = "Tower" };
            c.AddState("Idle", 1f, true);
            c.AddState("Attack", 0.3f, false).AddEvent(0.1f, "FireAnimationEffect");
            c.AddState("Run", 0.4f, true);
            c.AddExitTransition("Attack", "Idle");
            return c;
        }

        /// <summary>A zombie: it walks, idles, attacks over and over (the Attack event at the blow, ZombieAttackAnimation's exit after each
        /// one), and falls when its hp runs out (the DeadAnimationEnded event at the end). The exploder's Death runs ExploderDeathAnimation
        /// instead, played by the script (its charge ends in Death with its hp whole).</summary>
        internal static RuntimeAnimatorController Zombie(bool exploder)
        {
            RuntimeAnimatorController c = new RuntimeAnimatorController { name = exploder ? "Exploder" : "Zombie" };
            c.AddState("Walk", 1f, true);
            c.AddState("Idle", 1f, true);
            c.AddState("Attack", 1f, false).AddEvent(0.5f, "Attack").AddBehaviour(ScriptableObject.CreateInstance<ZombieAttackAnimation>());
            c.AddExitTransition("Attack", "Attack");
            AnimatorState death = c.AddState("Death", 1f, false).AddEvent(1f, "DeadAnimationEnded");
            if (exploder) death.AddBehaviour(ScriptableObject.CreateInstance<ExploderDeathAnimation>());
            else c.AddTransition(null, "Death", "hp", AnimatorConditionMode.Less, 1f);
            return c;
        }

        /// <summary>The drop zombie: it flies in and lands.</summary>
        internal static RuntimeAnimatorController DropZombie()
        {
            RuntimeAnimatorController c = new RuntimeAnimatorController { name = "DropZombie" };
            c.AddState("Fly", 1f, true);
            c.AddState("Land", 0.5f, false);
            return c;
        }

        /// <summary>The war truck that throws the caged zombies: Throw, then back to Idle.</summary>
        internal static RuntimeAnimatorController WarTruck()
        {
            RuntimeAnimatorController c = new RuntimeAnimatorController { name = "WarTruck" };
            c.AddState("Idle", 1f, true);
            c.AddState("Throw", 0.5f, false);
            c.AddExitTransition("Throw", "Idle");
            return c;
        }

        /// <summary>The townsfolk: they idle, walk and look around.</summary>
        internal static RuntimeAnimatorController Npc()
        {
            RuntimeAnimatorController c = new RuntimeAnimatorController { name = "Npc" };
            c.AddState("Idle", 1f, true);
            c.AddState("Walk", 1f, true);
            c.AddState("LookAround", 2.5f, true);
            return c;
        }
    }
}

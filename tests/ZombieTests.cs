using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Tests.Play;

namespace Tests
{
    public class ZombieTests
    {
        /// <summary>The stage with its tutorials done (and whatever the setup saves), loaded, its start popups closed.</summary>
        private static Play Stage(string scene, Action setup = null, string data = null)
        {
            // Each test starts a second in, with the tower tutorial popup closed and three more
            // seconds run.
            return Play.Saved(scene, setup, data).Then("wait 1", "click TowerTutorialPopup.OnOkButtonClicked", "wait 3");
        }

        /// <summary>The towers' and zombie blocks' values, top row first.</summary>
        private static int[] Cells(string show) { return Play.Cells(show).Where(c => c != ".").Select(int.Parse).ToArray(); }

        /// <summary>A zombie as `show` lists it: "zombie NAME hp HP/INIT at X,Z STATE".</summary>
        private sealed class Z
        {
            public string Name, State;
            public int Hp, Init;
            public float X, Z0;
        }

        /// <summary>
        /// Fields are read by their place: w[1] the name, w[3] "HP/INIT", w[5] "X,Z". Everything
        /// after them is the state, so "tipped over" stays whole.
        /// </summary>
        private static List<Z> Zombies(string show)
        {
            List<Z> list = new List<Z>();
            foreach (string l in show.Split('\n').Where(l => l.StartsWith("zombie ")))
            {
                string[] w = l.Split(' ');
                string[] hp = w[3].Split('/'), at = w[5].Split(',');
                list.Add(new Z
                {
                    Name = w[1], Hp = int.Parse(hp[0]), Init = int.Parse(hp[1]),
                    X = float.Parse(at[0], System.Globalization.CultureInfo.InvariantCulture), Z0 = float.Parse(at[1], System.Globalization.CultureInfo.InvariantCulture),
                    State = string.Join(" ", w.Skip(6)),
                });
            }
            return list;
        }

        /// <summary>Runs frames a quarter of a second at a time until the screen shows what the test waits for (or the seconds run out);
        /// a mission completed on the way (its reward popup stops the game) is taken.</summary>
        private static string Until(Play play, float seconds, Func<string, bool> seen)
        {
            // Without this click the reward popup would hold the game still and the wait would run
            // out.
            return Play.Until(play, seconds, seen, sh => sh.Contains("popup MissionRewardUI") ? play.Do("click MissionRewardUI.OnOkButtonClocked", "show") : sh);
        }

        private static float Truck(string show)
        {
            // Nine is the length of "truck at ", so "truck at 7.0,3.6" gives 7.0. This throws if
            // no truck is shown.
            return float.Parse(show.Split('\n').First(l => l.StartsWith("truck at ")).Substring(9).Split(',')[0], System.Globalization.CultureInfo.InvariantCulture);
        }

        // ---------- the jobs ----------

        [Fact]
        public void AWaveComesAfterItsTurnsOffTheTruckAndItsZombiesWalkTheRoadToTheCage()
        {
            // Towers too small to shoot, away from the road.
            Play play = Stage("Game_Stage02", () => Archive("02", "2 . . . / 4 . . . / . . . . / . . . ."));
            string start = play.Do("show");
            Assert.Contains("wave 1 (5 turns left)", Hud(start));
            Assert.Contains("truck at 7.0,3.6", start);
            Assert.Empty(Zombies(start));

            string[] moves = { "swipe right", "swipe left", "swipe right", "swipe left", "swipe right" };
            // Each of the first four moves takes one turn off the count: 4, 3, 2 and 1 left.
            for (int i = 0; i < 4; i++) Assert.Contains("wave 1 (" + (4 - i) + " turns left)", Hud(play.Do(moves[i], "wait 0.5", "show")));
            Assert.Empty(Zombies(play.Do("show")));

            // The fifth move calls the wave: its three zombies get off the truck one a second and walk the road past the board.
            string called = play.Do(moves[4], "wait 0.5", "show");
            Assert.Contains("Tutorial/itemDescLabel: Zombies are coming!", called);
            List<Z> walking = Zombies(play.Do("wait 3", "show"));
            Assert.Equal(3, walking.Count);
            Assert.All(walking, z => Assert.Equal("Zombie_Normal", z.Name));
            Assert.All(walking, z => Assert.Equal(3f, z.Z0));
            string later = play.Do("wait 2", "show");
            Assert.Contains("arrow at ", later);
            // Zombies walk toward lower X. In two seconds the rearmost has moved more than a unit.
            Assert.True(Zombies(later).Min(z => z.X) < walking.Min(z => z.X) - 1f);
            // The truck drives off once its zombies are out; the next move counts toward wave 2.
            Assert.True(Truck(later) > 7.5f);
            Assert.Contains("wave 2 (5 turns left)", Hud(play.Do("swipe left", "wait 0.5", "show")));

            // At the road's end they go into the cage.
            string caged = Until(play, 12f, sh => Zombies(sh).Any(z => z.State == "caged"));
            // Precision 0 compares in whole units around the cage's X of -4.5.
            Assert.Equal(-4.5f, Zombies(caged).First(z => z.State == "caged").X, 0);
            // Each caged zombie costs one of the three lives, here 3 to 2.
            Assert.Contains("life 2/3", Hud(caged));
        }

        [Fact]
        public void ATimedWaveCountsItsSecondsOnceATowerOfEightStandsWarnsAtTheEndAndBringsTheTruckBack()
        {
            // The clock waits for the first move, then for a tower of 8.
            Play play = Stage("Game_Stage04", () => Archive("04", ". . . . / . . . . / . . . . / 4 4 2 ."));
            Assert.DoesNotContain("wave", Hud(play.Do("wait 2", "show")));
            Assert.DoesNotContain("wave", Hud(play.Do("swipe up", "wait 2", "show")));
            // Merging the two 4s makes the first 8, and only then does the clock start.
            play.Do("swipe left");
            string counting = Until(play, 3f, sh => Hud(sh).Contains("wave 1 (9 time left)"));
            Assert.Contains("wave 1 (9 time left)", Hud(counting));
            // The 8 must be on the board when the count shows.
            Assert.Contains(8, Cells(counting));
            Assert.Contains("wave 1 (8 time left)", Hud(play.Do("wait 1", "show")));

            // Towers by the road hold the wave off. The last three seconds warn; at zero the wave comes off the truck.
            play = Stage("Game_Stage04", () => Archive("04", ". . . 16 / . . . 32 / . . . 16 / 4 4 2 ."));
            play.Do("swipe up");
            // The three towers along the road keep the wave away while the clock runs down to its
            // warning.
            string counted = Until(play, 12f, sh => Hud(sh).Contains("(3 time left)"));
            Assert.Contains("wave 1 (3 time left)", Hud(counted));
            Assert.Contains("warning last seconds", counted);
            Assert.Contains("truck at 7.0,3.6", counted);
            string coming = Until(play, 5f, sh => Zombies(sh).Count > 0);
            Assert.Contains("wave 1 (coming)", Hud(coming));
            Assert.Contains("Tutorial/itemDescLabel: Zombies are coming!", coming);

            // The truck leaves once its zombies are out and comes back five seconds before the next wave.
            Assert.True(Truck(play.Do("wait 3", "show")) > 7.5f);
            string next = Until(play, 20f, sh => Hud(sh).Contains("(5 time left)"));
            Assert.Contains("wave 2 (5 time left)", Hud(next));
            // Within three seconds of "5 time left" the truck is back at its waiting spot.
            Assert.Contains("truck at 7.0,3.6", play.Do("wait 3", "show"));
        }

        [Fact]
        public void TheWaveButtonCallsTheWaveAtOnceThenCoolsDownAndIsRefusedWhileAWaveIsComing()
        {
            Play play = Stage("Game_Stage02", () => Archive("02", "2 . . . / 4 . . . / . . . . / . . . ."));
            Assert.Contains("call ready", play.Do("show"));
            string called = play.Do("click GameManager.OnZombieWaveButtonClicked", "show");
            Assert.Contains("call cooling ", called);
            Assert.Contains("Zombies are coming!", called);
            // Pressed again while the wave's zombies are still getting off: nothing more comes.
            play.Do("wait 1", "click GameManager.OnZombieWaveButtonClicked");
            string first = play.Do("wait 3", "show");
            Assert.Equal(3, Zombies(first).Count);
            Assert.Contains("call ready", first);

            // Ready again: the next press brings wave 2 (two plain zombies, two runners), and the turns start over.
            string second = play.Do("click GameManager.OnZombieWaveButtonClicked", "wait 4", "show");
            // Wave 2's two plain zombies join wave 1's three still on the road (3 + 2 = 5), along
            // with its two runners.
            Assert.Equal(5, Zombies(second).Count(z => z.Name == "Zombie_Normal"));
            Assert.Equal(2, Zombies(second).Count(z => z.Name == "Zombie_Runner"));
            // After a pressed wave the next move shows wave 3 with the full five turns.
            Assert.Contains("wave 3 (5 turns left)", Hud(play.Do("swipe right", "wait 0.5", "show")));
        }

        [Fact]
        public void TowersInRangeShootTheBulletOfTheirKindAndAKillPaysItsCoinsAndScore()
        {
            // Guard Posts and Crossbow Towers along the road.
            Play play = Stage("Game_Stage02", () => Archive("02", ". . . 8 / . . . 16 / . . . 8 / . . . 16"));
            play.Do("click GameManager.OnZombieWaveButtonClicked", "wait 4");
            HashSet<string> bullets = new HashSet<string>(), damages = new HashSet<string>();
            string show = play.Do("show");
            // Forty frames a tenth of a second apart (four seconds) gather every bullet kind and
            // damage number seen.
            for (int i = 0; i < 40; i++)
            {
                show = play.Do("wait 0.1", "show");
                foreach (string l in show.Split('\n'))
                {
                    if (l.StartsWith("bullet ")) bullets.Add(l.Split(' ')[1]);
                    if (l.StartsWith("label UI Root/DamageEffects/normalDamageLabelPrefab: ")) damages.Add(l.Substring(l.IndexOf(": ") + 2));
                }
            }
            // Sorted, so the order in which each kind first appeared does not matter.
            Assert.Equal(new[] { "BulletCrowbow", "BulletGuard" }, bullets.OrderBy(b => b).ToArray());
            // The 16 tiles hit for 8 and the 8 tiles for 5.
            Assert.Contains("8", damages);
            Assert.Contains("5", damages);

            // The three plain zombies (20 hp) fall before the cage: 5 coins and 10 points each.
            string after = Until(play, 8f, sh => Zombies(sh).Count == 0);
            Assert.Empty(Zombies(after));
            Assert.Contains("life 3/3", Hud(after));
            // Three kills at 5 coins and 10 points make 15 and 30.
            Assert.Equal(15, Coins(after));
            Assert.Equal(30, Score(after));
        }

        [Fact]
        public void ACannonTowersBallsFlyTheirCurveOntoTheZombies()
        {
            Play play = Stage("Game_Stage02", () => Archive("02", ". . . 128 / . . . . / . . . . / 2 . . ."));
            play.Do("click GameManager.OnZombieWaveButtonClicked", "wait 4");
            string after = Until(play, 10f, sh => Zombies(sh).Count == 0);
            Assert.Contains("life 3/3", Hud(after));
            Assert.Equal(15, Coins(after));
            // play.All holds the whole run's output, so a failing arc anywhere would show here.
            Assert.DoesNotContain("Exception", play.All);
        }

        [Fact]
        public void CriticalHitsDoubleTheDamageSplashHitsTheZombiesNearTheTargetAndHitsSlowThem()
        {
            Play play = Stage("Game_Stage02", () => Archive("02", ". . . . / . . . . / . . . . / . . . 16"));
            // The passive values are static. The finally block resets them even when an assertion
            // fails, so other tests see the defaults.
            try
            {
                // As the passives make them once unlocked: every hit critical, splash one and a half units wide, slowing hits.
                PassiveData.CRITICAL_CHANCE = 100f;
                PassiveData.SPLASH_ENABLED = true;
                PassiveData.SPLASH_RAGNE = 1.5f;
                PassiveData.SLOW_ENABLED = true;
                play.Do("click GameManager.OnZombieWaveButtonClicked", "wait 3.5");
                HashSet<string> seen = new HashSet<string>();
                for (int i = 0; i < 30; i++)
                    foreach (string l in play.Do("wait 0.1", "show").Split('\n'))
                    {
                        if (l.StartsWith("label UI Root/DamageEffects/")) seen.Add(l.Substring("label UI Root/DamageEffects/".Length));
                        // This keeps the "hp HP/INIT" part of the line and marks it if the zombie
                        // is slowed.
                        if (l.StartsWith("zombie ")) seen.Add(l.Substring(l.IndexOf(" hp ") + 1, l.IndexOf(" at ") - l.IndexOf(" hp ") - 1) + (l.Contains("slowed") ? " slowed" : ""));
                    }
                // The Crossbow Tower's 8 doubled on its target; the zombie next to it takes the plain 8 of the splash.
                Assert.Contains("criticalDamageLabelPrefab: 16", seen);
                Assert.Contains("normalDamageLabelPrefab: 8", seen);
                // 20 - 16 leaves 4 on the target and 20 - 8 leaves 12 on its neighbour.
                Assert.Contains("hp 4/20 slowed", seen);
                Assert.Contains("hp 12/20", seen.Select(x => x.Replace(" slowed", "")));
            }
            finally
            {
                PassiveData.ResetValues();
            }
        }

        [Fact]
        public void AZombieReachingTheCageCostsALifeAndShowsItsValueThereAndAFullCageEndsTheGame()
        {
            // One zombie is caged already; the towers are too small to shoot.
            Play play = Stage("Game_Stage02", () => Archive("02", "2 . . . / 4 . . . / . . . . / . . . .", a => a.zombieArchiveData = new List<int> { 1 }));
            string start = play.Do("show");
            Assert.Contains("life 2/3", Hud(start));
            Assert.Single(Zombies(start).Where(z => z.State == "caged"));
            Assert.Contains("label UI Root/DamageEffects/uiZombieValuePrefab/valueLabel: 2", start);

            play.Do("click GameManager.OnZombieWaveButtonClicked");
            string arrived = Until(play, 15f, sh => Zombies(sh).Count(z => z.State == "caged") == 2);
            Assert.Contains("life 1/3", Hud(arrived));
            // Each caged zombie shows its own value label, so two labels of 2 are expected.
            Assert.Equal(2, arrived.Split('\n').Count(l => l == "label UI Root/DamageEffects/uiZombieValuePrefab/valueLabel: 2"));

            // The next one fills the cage of three: the game ends (the ending plays, the HUD gone).
            string full = Until(play, 5f, sh => Hud(sh) == "");
            // An empty HUD is how the ended game shows.
            Assert.Equal("", Hud(full));
        }

        [Fact]
        public void AfterEachMoveTheWarTruckThrowsACagedZombieOntoAnEmptyTileAsAZombieBlock()
        {
            // A plain zombie (-2) and a fat one (-4) wait in the cage.
            Play play = Stage("Game_Stage02", () => Archive("02", "2 . . . / 4 . . . / . . . . / . . . .", a => a.zombieArchiveData = new List<int> { 1, 3 }));
            string start = play.Do("show");
            Assert.Contains("life 1/3", Hud(start));
            Assert.DoesNotContain(Cells(start), v => v < 0);

            string first = play.Do("swipe right", "wait 1", "show");
            // The first move throws the plain zombie as -2 and frees a life: 1/3 becomes 2/3.
            Assert.Equal(new[] { -2 }, Cells(first).Where(v => v < 0).ToArray());
            Assert.Contains("life 2/3", Hud(first));
            Assert.Single(Zombies(first));
            Assert.DoesNotContain("uiZombieValuePrefab/valueLabel: 2", first);

            string second = play.Do("swipe up", "wait 1", "show");
            // The second move throws the fat one as -4, and the cage and the road are empty.
            Assert.Equal(new[] { -4, -2 }, Cells(second).Where(v => v < 0).OrderBy(v => v).ToArray());
            Assert.Contains("life 3/3", Hud(second));
            Assert.Empty(Zombies(second));

            // The cage is empty: a move brings no zombie.
            string third = play.Do("swipe left", "wait 1", "show");
            // With nothing caged, no block is added. The count cannot pass the two already thrown.
            Assert.True(Cells(third).Count(v => v < 0) <= 2);
            Assert.Contains("life 3/3", Hud(third));
        }

        [Fact]
        public void InTheWallGateOuterZombiesAttackTheWallUntilItFallsUnlessTowersReachThemThere()
        {
            // No tower that shoots: the two outer zombies walk up to the wall and strike it, a point a blow, until it falls and the game ends.
            Play play = Stage("Game_Stage01", () => Archive("01", ". . . . / . . . . / . . . . / 2 4 2 4"));
            Assert.Contains("wall 10/10", Hud(play.Do("click GameManager.OnZombieWaveButtonClicked", "show")));
            string attacking = Until(play, 12f, sh => Zombies(sh).Count(z => z.State.Contains("attacking")) == 2);
            // The outer zombies stop at X 3.5, compared to one decimal place.
            Assert.All(Zombies(attacking), z => Assert.Equal(3.5f, z.X, 1));
            Assert.All(Zombies(attacking), z => Assert.Equal("ZombieNPC_Outer", z.Name));
            int wall = int.Parse(System.Text.RegularExpressions.Regex.Match(Hud(attacking), @"wall (\d+)/10").Groups[1].Value);
            // Two attackers take two points off the wall within a second.
            Assert.Contains("wall " + (wall - 2) + "/10", Hud(play.Do("wait 1", "show")));
            Assert.Equal("", Hud(Until(play, 8f, sh => Hud(sh) == "")));

            // Guard Posts on the wall's side reach half as far again here: they shoot the zombies at the wall.
            play = Stage("Game_Stage01", () => Archive("01", ". . . . / . . . . / . . . . / 8 8 8 8"));
            play.Do("click GameManager.OnZombieWaveButtonClicked");
            // 20 points is both zombies killed, and 10 coins is 5 each.
            string shot = Until(play, 12f, sh => Score(sh) == 20);
            Assert.Equal(10, Coins(shot));
            Assert.Contains("wall 10/10", Hud(shot));
        }

        [Fact]
        public void TheExploderCountsDownAndTurnsTheTowersInItsRadiusIntoZombieTowersUnlessItIsKilledFirst()
        {
            // The Factory's second wave: an exploder, then two plain zombies, past towers too small to shoot.
            Play play = Stage("Game_Stage03", () => Archive("03", ". . 2 4 / . . 4 2 / . . 2 4 / . . 4 2", a => a.waveIndex = 1));
            string before = play.Do("show");
            play.Do("click GameManager.OnZombieWaveButtonClicked");
            string charging = Until(play, 4f, sh => sh.Contains("uiExplosionTimerPrefab/valueLabel: 5"));
            Assert.Contains("zombie ExploderZombie hp 25/25", charging);
            Assert.Contains("sound looping ExploderWalk", charging);
            // The blast timer counts down from 5 through 3 before it goes off.
            Assert.Contains("uiExplosionTimerPrefab/valueLabel: 3", Until(play, 3f, sh => sh.Contains("uiExplosionTimerPrefab/valueLabel: 3")));
            string blown = Until(play, 6f, sh => !sh.Contains("zombie ExploderZombie"));
            int[] was = Cells(before), now = Cells(blown);
            Assert.Equal(was.Length, now.Length);
            // Every tile either stays as it was or turns into its negative. No tile moves or
            // changes value.
            Assert.All(was.Zip(now, (a, b) => a == b || b == -a), Assert.True);
            Assert.Contains(now, v => v < 0);
            Assert.Equal(Board(before).Replace("-", ""), Board(blown).Replace("-", ""));
            Assert.DoesNotContain("sound looping", blown);

            // Shot down on the way, it falls without a blast: the towers stay, it pays its 15 coins. Blown or fallen, its sounds stop.
            play = Stage("Game_Stage03", () => Archive("03", ". . . 16 / . . . 16 / . . . 16 / . . . 16", a => a.waveIndex = 1));
            play.Do("click GameManager.OnZombieWaveButtonClicked");
            string killed = Until(play, 10f, sh => sh.Contains("zombie ExploderZombie") && Zombies(sh).First(z => z.Name == "ExploderZombie").State == "killed");
            Assert.True(Coins(killed) >= 15);
            Assert.DoesNotContain("sound looping", killed);
            string after = Until(play, 3f, sh => !sh.Contains("zombie ExploderZombie"));
            // All four 16s are still towers after the exploder falls.
            Assert.Equal("16 16 16 16", string.Join(" ", Cells(after)));
        }

        [Fact]
        public void TheInfectedTruckRushesTheWallCrashesAndExplodesButTipsOverIfKilledFirst()
        {
            // The Wall Gate's fifth wave: two infected trucks, three seconds apart, and no tower that shoots.
            Play play = Stage("Game_Stage01", () => Archive("01", ". . . . / . . . . / . . . . / 2 4 2 4", a => a.waveIndex = 4));
            play.Do("click GameManager.OnZombieWaveButtonClicked");
            string crashed = Until(play, 10f, sh => Hud(sh).Contains("wall 9/10"));
            Assert.Contains("zombie InfectedTruck_IceCream hp 40/40 at 3.8,0.5 live", crashed);
            Assert.Contains("uiExplosionTimerPrefab/valueLabel: 2", crashed);
            // It blows up after its two seconds: the crash took a point of its value (4), the blast the other three.
            string blown = Until(play, 3f, sh => Hud(sh).Contains("wall 6/10"));
            Assert.DoesNotContain("at 3.8,0.5", blown);
            Assert.Contains("wall 2/10", Hud(Until(play, 8f, sh => Hud(sh).Contains("wall 2/10"))));

            // Knife Towers by the wall shoot the trucks as they stand there: each tips over before its blast and pays 20 coins.
            play = Stage("Game_Stage01", () => Archive("01", ". . . . / . . . . / . . . . / 32 32 32 32", a => a.waveIndex = 4));
            play.Do("click GameManager.OnZombieWaveButtonClicked");
            string tipped = Until(play, 12f, sh => sh.Contains("tipped over"));
            Assert.Contains("zombie InfectedTruck_IceCream hp ", tipped);
            Assert.Contains("wall 9/10", Hud(tipped));
            // One truck tipped over pays 20. Both make 40, and their two crashes took 10 to 8.
            Assert.Equal(20, Coins(tipped));
            string both = Until(play, 8f, sh => Zombies(sh).Count == 0);
            Assert.Equal(40, Coins(both));
            Assert.Contains("wall 8/10", Hud(both));
        }

        [Fact]
        public void GoldZombiesPayForEveryHitAndAreNeverCagedAndAnItemZombieThatGetsThroughKeepsItsItem()
        {
            // The Market's fourth wave: three gold zombies past a Guard Post. Each hit pays a coin and hurts nothing; at the road's end
            // they run off instead of into the cage.
            Play play = Stage("Game_Stage02", () => Archive("02", "2 . . . / . . . . / . . . 8 / . . . .", a => a.waveIndex = 3));
            play.Do("click GameManager.OnZombieWaveButtonClicked");
            string hit = Until(play, 10f, sh => Coins(sh) >= 2);
            // Hits leave the gold zombies at full hp and show no damage label.
            Assert.All(Zombies(hit), z => Assert.Equal("Zombie_Gold hp 100/100", z.Name + " hp " + z.Hp + "/" + z.Init));
            Assert.DoesNotContain("DamageEffects/normalDamageLabelPrefab", hit);
            string through = Until(play, 15f, sh => Zombies(sh).Count == 0);
            // Running off at the road's end costs no life.
            Assert.Contains("life 3/3", Hud(through));

            // The third wave's hammer zombie walks in with the hammer over its head; caged, it loses it and no hammer is given.
            play = Stage("Game_Stage02", () => Archive("02", "2 . . . / 4 . . . / . . . . / . . . .", a => a.waveIndex = 2));
            play.Do("click GameManager.OnZombieWaveButtonClicked");
            string carrying = Until(play, 6f, sh => sh.Contains("zombie Zombie_Hammer"));
            Assert.Contains("carried item 2048_ui_icon_skill04_01", carrying);
            string caged = Until(play, 15f, sh => Zombies(sh).Any(z => z.Name == "Zombie_Hammer" && z.State == "caged"));
            Assert.Contains(Zombies(caged), z => z.Name == "Zombie_Hammer" && z.State == "caged");
            Assert.DoesNotContain("carried item", play.Do("wait 1", "show"));
            // Losing the hammer in the cage gives the player no hammer.
            Assert.Equal(0, SceneSingleton<ItemManager>.Instance.GetItemCount(EItemType.Item_Hammer));
        }

        [Fact]
        public void AGoldZombiePaysItsDefaultCoinInAGameOnASaveWithoutTheGoldPassive()
        {
            // A game on another save whose Harbor mission raised the gold zombie's pay to 2; then a fresh save's Market, fourth wave.
            Stage("Game_Stage04", () => Utility.saveValue("user_mission_data_log_v_1.1.0",
                new Dictionary<string, UserMissionData> { ["4-3"] = new UserMissionData { key = "4-3", stageIndex = 4, missionIndex = 3, value = 3 } }));
            Play play = Stage("Game_Stage02", () => Archive("02", "2 . . . / . . . . / . . . 8 / . . . .", a => a.waveIndex = 3));
            play.Do("click GameManager.OnZombieWaveButtonClicked");
            Until(play, 10f, sh => Coins(sh) >= 2);
            Assert.Contains("添加金币1", play.All); // CoinManager.AddCoin's log, one a hit
            // Exactly one coin per hit; the raised pay of the other save never shows.
            Assert.DoesNotContain("添加金币2", play.All);
        }

        [Fact]
        public void AZombieKindMetForTheFirstTimeJoinsTheCollectionAndIsRememberedInLaterGames()
        {
            Play play = Stage("Game_Stage02", () => Archive("02", "2 . . . / 4 . . . / . . . . / . . . ."));
            Assert.False(ZombieManager.Instance.IsCollectedZombie("Zombie_Normal"));
            play.Do("click GameManager.OnZombieWaveButtonClicked", "wait 1.5");
            Assert.True(ZombieManager.Instance.IsNewCollectedZombie("Zombie_Normal"));

            // The next game on this phone: the plain zombie is known and no longer new; the runners of wave 2 are.
            play = Stage("Game_Stage02", () => Archive("02", "2 . . . / 4 . . . / . . . . / . . . .", a => a.waveIndex = 1), play.Data);
            Assert.True(ZombieManager.Instance.IsCollectedZombie("Zombie_Normal"));
            Assert.False(ZombieManager.Instance.ExistNewCollectedZombie());
            play.Do("click GameManager.OnZombieWaveButtonClicked", "wait 4");
            Assert.False(ZombieManager.Instance.IsNewCollectedZombie("Zombie_Normal"));
            Assert.True(ZombieManager.Instance.IsNewCollectedZombie("Zombie_Runner"));
            // The collection file lists the kinds in the order they were met.
            Assert.Equal(new List<string> { "Zombie_Normal", "Zombie_Runner" }, Utility.loadList<string>("zombie.collection_v2.file"));
        }

        [Fact]
        public void AGeneratorWaveIsMadeFromTheTurnsPlayedAndPastTheDataTheWavesComeAgainStronger()
        {
            // The Market's fifth wave is generated: 50 turns make 105 hp of zombies, the strongest first, each kind once.
            Play play = Stage("Game_Stage02", () => Archive("02", "2 . . . / 4 . . . / . . . . / . . . .", a => { a.waveIndex = 4; a.totalTurns = 50; }));
            string generated = play.Do("click GameManager.OnZombieWaveButtonClicked", "wait 9", "show");
            // Sorted, so order of arrival does not matter. Each kind appears once.
            Assert.Equal(new[] { "InfectedZombie", "Zombie_Fat", "Zombie_Runner" }, Zombies(generated).Select(z => z.Name).OrderBy(n => n).ToArray());

            // After the last wave of the data (the sixth) the second comes again as wave 7, its zombies half as strong again.
            play = Stage("Game_Stage02", () => Archive("02", ". . . 16 / . . . 32 / . . . 16 / 2 . . 32", a => a.waveIndex = 5));
            play.Do("click GameManager.OnZombieWaveButtonClicked");
            string last = Until(play, 8f, sh => Zombies(sh).Count == 5);
            Assert.Equal(new[] { "Zombie_Fat", "Zombie_Fat", "Zombie_Runner", "Zombie_Runner", "Zombie_Runner" }, Zombies(last).Select(z => z.Name).OrderBy(n => n).ToArray());
            Until(play, 15f, sh => Zombies(sh).Count == 0 && sh.Contains("call ready"));
            // With wave 6 over and the call ready again, the next move counts toward wave 7.
            Assert.Contains("wave 7 (5 turns left)", Hud(play.Do("swipe up", "wait 0.5", "show")));
            string again = play.Do("click GameManager.OnZombieWaveButtonClicked", "wait 1.2", "show");
            // Half as strong again: the plain zombie's 20 hp becomes 20 × 1.5 = 30.
            Assert.Equal("Zombie_Normal hp 30/30", Zombies(again).Select(z => z.Name + " hp " + z.Hp + "/" + z.Init).Single());
        }
    }
}

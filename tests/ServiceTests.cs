/*
 * Checks two game services through the Play harness. The first is the data manager's lookups of
 * tower, wave, zombie and stage tables. The second is the notification center: immediate,
 * next-frame and real-time-delayed delivery, a handler removing itself during a send, and
 * destroyed observers being skipped. Each test builds its Play first, then drives frames with Do
 * commands such as "wait 0.5".
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ServiceTests
    {
        private sealed class Listener : MonoBehaviour
        {
            public readonly List<object> Heard = new List<object>();
            /// <summary>
            /// Reads the "value" entry, so any call would show up in Heard; the third test expects
            /// none.
            /// </summary>
            public void On_Heard(Notification notification) { Heard.Add(notification.userInfo["value"]); }
        }

        [Fact]
        public void GameDataManagerLoadsTheTablesTheGameReads()
        {
            new Play("Intro");
            GameDataManager data = Singleton<GameDataManager>.Instance;

            TowerData tower = data.GetTowerData(8);
            Assert.Equal(8, tower.Value);
            Assert.Equal("tower_8", tower.Name);

            ZombieWaveData wave = data.GetZombieWaveData(EGameMode.Stage_01, 0);
            Assert.Equal(0, wave.Index);
            Assert.True(wave.Turns > 0);
            Assert.NotEmpty(wave.WaveDataList);
            Assert.NotNull(data.GetZombieData(wave.WaveDataList[0].ZombieIndex));
            // Stage_00 has no wave entry, so the lookup returns null rather than throwing.
            Assert.Null(data.GetZombieWaveData(EGameMode.Stage_00, 0));

            StageData stage = data.GetStageData(2);
            Assert.Equal("stage_02_title", stage.Title);
            Assert.Equal(1024, stage.ClearValue);
        }

        [Fact]
        public void NotificationsAreSentAtOncePostedNextFrameOrAfterRealSeconds()
        {
            Play play = new Play("Map");
            NotificationCenter center = NotificationCenter.Instance;
            List<string> heard = new List<string>();
            // Appends "+" when the "extra" key is present, so the assertions tell which payload
            // arrived and how often.
            System.Action<Notification> handler = n => heard.Add((string)n.userInfo["name"] + (n.userInfo.Contains("extra") ? "+" : ""));
            center.AddObserver(handler, "test");
            // The same handler registered again with a null third argument is still delivered
            // once, as the single "sent+" below shows.
            center.AddObserver(handler, "test", null);

            center.SendNotification("test", new Dictionary<string, object> { { "name", "sent" }, { "extra", 1 } });
            Assert.Equal(new[] { "sent+" }, heard);

            center.PostNotification("test", new Dictionary<string, object> { { "name", "posted" } });
            // A posted notification is not delivered during the call; it arrives on a later frame.
            Assert.Single(heard);
            play.Do("wait 0.1");
            Assert.Equal("posted", heard[1]);

            // A delayed post arrives after its seconds even while the game is paused (an ad or a popup stops time).
            center.PostNotification("test", new Dictionary<string, object> { { "name", "later" } }, 1f);
            SceneSingleton<GameSpeedManager>.Instance.Pause();
            // Half a second in, the one-second post has not fired; by 1.2 seconds it has, despite
            // the pause.
            play.Do("wait 0.5");
            Assert.Equal(2, heard.Count);
            play.Do("wait 0.7");
            Assert.Equal("later", heard[2]);
        }

        [Fact]
        public void AHandlerMayRemoveItselfAndDestroyedObserversAreSkipped()
        {
            new Play("Map");
            NotificationCenter center = NotificationCenter.Instance;
            int once = 0, always = 0;
            System.Action<Notification> self = null;
            // Declared null first so the lambda can capture itself; it removes itself on its first
            // call, so once ends at 1.
            self = n => { once++; center.RemoveObserver(self); };
            center.AddObserver(self, "test");
            center.AddObserver(n => always++, "test");
            Listener gone = new GameObject("gone").AddComponent<Listener>();
            center.AddObserver(gone.On_Heard, "test");
            // Destroyed before any send; Heard staying empty shows the center skips it without
            // error.
            Object.DestroyImmediate(gone.gameObject);

            center.SendNotification("test", new Dictionary<string, int> { { "value", 1 } });
            center.SendNotification("test", new Dictionary<string, int> { { "value", 2 } });

            Assert.Equal(1, once);
            Assert.Equal(2, always);
            Assert.Empty(gone.Heard);
        }
    }
}

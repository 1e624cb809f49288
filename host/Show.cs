using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Host
{
    /// <summary>What the screen shows: the scene, the active popups, the Game scene's board and HUD, its item and skill buttons, visible labels with their text, progress bars, the map's stages and passive skill icons, the tutorial's guides, the popups' buttons and cards (ShowPopups.cs).</summary>
    public static partial class Show
    {
        /// <summary>
        /// Builds the full hierarchy path with the root first, joined by "/", for example
        /// "Root/Panel/Label"; it recurses once per level of nesting.
        /// </summary>
        public static string PathOf(Transform t)
        {
            return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
        }

        /// <summary>
        /// Sections are written in a fixed order, and the trailing newline is trimmed.
        /// FindObjectsOfType only returns active objects, so inactive popups never reach the popup
        /// checks.
        /// </summary>
        public static string Screen()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("== scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + " ==");
            foreach (MonoBehaviour mb in Object.FindObjectsOfType<MonoBehaviour>())
                if ((mb.GetType().Name.EndsWith("Popup") || mb is MissionRewardUI) && mb.isActiveAndEnabled) sb.AppendLine("popup " + mb.GetType().Name);
            GameObject current = PopupManager.Instance != null ? PopupManager.Instance.currentPopup : null;
            // The current popup is listed by its GameObject name only when none of its components
            // already ends in "Popup", so it never appears twice.
            if (current != null && !current.GetComponents<MonoBehaviour>().Any(mb => mb.GetType().Name.EndsWith("Popup"))) sb.AppendLine("popup " + current.name);
            Board(sb);
            Kit(sb);
            Zombies(sb);
            foreach (UILabel label in Object.FindObjectsOfType<UILabel>())
                if (label.enabled && Shown(label.gameObject) && !string.IsNullOrEmpty(label.text)) sb.AppendLine("label " + PathOf(label.transform) + ": " + label.text.Replace("\n", " / "));
            foreach (UIProgressBar bar in Object.FindObjectsOfType<UIProgressBar>())
                if (Shown(bar.gameObject)) sb.AppendLine("bar " + PathOf(bar.transform) + ": " + bar.value.ToString("0.00"));
            foreach (MapModeButton b in Object.FindObjectsOfType<MapModeButton>())
                sb.AppendLine("stage " + b.gameMode + ": " + (Shown(b.lockObject) ? "locked" : "unlocked") + (b.playObject.activeInHierarchy ? ", play" : "")
                    + (b.maxTowerPlate.GetComponentInChildren<Block>() != null ? ", max tower " + b.maxTowerPlate.GetComponentInChildren<Block>().Value : "")
                    + (Tilt(b.lockSprite.transform) != 0 ? ", lock tilted " + Tilt(b.lockSprite.transform) + "°" : ""));
            foreach (PassiveSkillIcon icon in Object.FindObjectsOfType<PassiveSkillIcon>())
                sb.AppendLine("passive " + icon.passiveType + ": " + icon.state);
            Guides(sb);
            PopupParts(sb);
            return sb.ToString().TrimEnd();
        }

        /// <summary>The Game scene's board, its top row (swipe up) first and its columns left to right (swipe right), "." for an
        /// empty tile, a zombie block negative, a ruined building 0; then the HUD numbers as their labels show them.</summary>
        private static void Board(StringBuilder sb)
        {
            Tile[] tiles = Object.FindObjectsOfType<Tile>();
            if (tiles.Length == 0) return;
            // The board is taken to be square: 16 tiles give a 4x4 grid. Tiles beyond size squared
            // are never printed.
            int size = (int)Mathf.Sqrt(tiles.Length);
            for (int row = size - 1; row >= 0; row--)
            {
                StringBuilder line = new StringBuilder("board");
                for (int col = 0; col < size; col++)
                {
                    Tile tile = tiles.FirstOrDefault(t => t.Coord == new Vector2(col, row));
                    // A missing or empty tile prints "."; every cell is right-aligned to 6
                    // characters, so -8 becomes "    -8".
                    line.Append((tile == null || tile.IsEmpty() ? "." : tile.CurrentBlock.Value.ToString()).PadLeft(6));
                }
                sb.AppendLine(line.ToString());
            }
            GameManager game = GameManager.Instance;
            ScoreManager score = ScoreManager.Instance;
            List<string> hud = new List<string>();
            if (score != null) hud.Add("score " + Text(score.labelCurrentScore) + " (best " + Text(score.labelHighScore) + ")");
            if (CoinManager.Instance != null && Shown(CoinManager.Instance.coinLabel.gameObject)) hud.Add("coins " + Text(CoinManager.Instance.coinLabel));
            if (game != null)
            {
                ZombieWaveCanvas wave = game.zombieWaveCanvas;
                // Produces "wave <count> (<gauge> <lowercased time title> left)", or "wave <count>
                // (coming)" when the gauge label reads empty.
                if (Shown(wave.gameObject) && Text(wave.waveCountLabel) != "") hud.Add("wave " + Text(wave.waveCountLabel) + (Text(wave.guageBarLabel) != "" ? " (" + Text(wave.guageBarLabel) + " " + Text(wave.timeTitleLabel).ToLowerInvariant() + " left)" : " (coming)"));
                // Spaces are removed from the gauge text, so "80 / 100" becomes "80/100".
                if (Shown(game.wallHpUI.gameObject)) hud.Add("wall " + Text(game.wallHpUI.guageBarLabel).Replace(" ", ""));
                if (Shown(game.gameLifeUI.gameObject)) hud.Add("life " + Text(game.gameLifeUI.guageBarLabel));
                if (Shown(game.blitzTimer.gameObject)) hud.Add("time " + Text(game.blitzTimer.guageBarLabel));
            }
            // A hidden or empty current-score label makes the entry start "score  (best"; that
            // entry is dropped.
            hud.RemoveAll(h => h.StartsWith("score  "));
            if (hud.Count > 0) sb.AppendLine("hud " + string.Join(" · ", hud));
            // Attack ranges drawn on the ground (a held tower's, or all after the info button), with their radius.
            List<string> ranges = tiles.Where(t => t.GetComponent<LineRenderer>() is LineRenderer l && l.enabled && l.startColor.a > 0f && t.CurrentBlock != null)
                .Select(t => t.name + " " + Vector3.Distance(t.GetComponent<LineRenderer>().GetPosition(0), t.transform.position).ToString("0.0#")).ToList();
            if (ranges.Count > 0) sb.AppendLine("range " + string.Join(" · ", ranges));
        }

        /// <summary>The stage tutorial's guides (the swipe asked for, the skill button to press; "warning" while it shakes at a wrong
        /// input) and the how-to popup's page (its pager's lit dot).</summary>
        private static void Guides(StringBuilder sb)
        {
            string[] swipes = { "up", "right", "left", "down" }; // by the arrow's UIBasicSprite.Flip, as the guide sets it
            foreach (TutorialSwifeGuideUI g in Object.FindObjectsOfType<TutorialSwifeGuideUI>())
                if (Shown(g.gameObject)) sb.AppendLine("guide swipe " + swipes[(int)g.arrowSprite.flip] + Shaking(g.swifeGuideObject));
            foreach (TutorialSkillGuideUI g in Object.FindObjectsOfType<TutorialSkillGuideUI>())
                if (Shown(g.gameObject)) sb.AppendLine("guide skill " + g.tutorialData.ActionData + Shaking(g.skillGuideObject));
            foreach (TutorialPopup p in Object.FindObjectsOfType<TutorialPopup>())
                if (p.isActiveAndEnabled && p.pager.Count > 0) sb.AppendLine("pages " + (p.pager.FindIndex(d => d.spriteName == "2048_ui_tutorial_page02") + 1) + "/" + p.pager.Count);
        }

        /// <summary>
        /// A guide scaled just above 1 counts as shaking; the 0.01 margin keeps a resting scale of
        /// 1 from being flagged.
        /// </summary>
        private static string Shaking(GameObject go) { return go.transform.localScale.x > 1.01f ? " (warning)" : ""; }

        /// <summary>The zombies (kind, hp, place on the ground, state: live, killed, caged (in the cage, wandering the town or not); slowed,
        /// attacking, tipped over) and the items they carry (by icon), the bullets in flight, the wave's road arrow, the trucks, the wave
        /// call button (ready, busy while a wave comes, cooling down), the wave canvas's warnings and the game's looping sounds.</summary>
        private static void Zombies(StringBuilder sb)
        {
            foreach (Zombie z in Object.FindObjectsOfType<Zombie>())
            {
                // Zombies with no data or no prefab name are skipped entirely.
                if (z.ZombieData == null || string.IsNullOrEmpty(z.ZombieData.PrefabName)) continue;
                // Caged takes precedence over killed, and killed over the zombie's own status.
                string state = ZombieManager.Instance != null && ZombieManager.Instance.ZombiesInCageList.Contains(z) ? "caged" : z.HP <= 0 ? "killed" : z.status.ToString().ToLowerInvariant();
                if (z.TimeScale < 1f) state += ", slowed";
                if (z.animator != null && z.animator.GetCurrentAnimatorStateInfo(0).IsName("Attack")) state += ", attacking";
                // A turn of 45 degrees or more in either direction counts as tipped over.
                if (Mathf.Abs(Tilt(z.transform)) >= 45) state += ", tipped over";
                sb.AppendLine("zombie " + z.name + " hp " + z.HP + "/" + z.InitHP + " at " + Ground(z.transform) + " " + state);
            }
            foreach (UIZombieItem i in Object.FindObjectsOfType<UIZombieItem>()) sb.AppendLine("carried item " + i.ItemSprite.spriteName);
            foreach (Bullet b in Object.FindObjectsOfType<Bullet>()) sb.AppendLine("bullet " + b.GetType().Name + " at " + Ground(b.transform));
            foreach (ZombieWaveArrowTrail a in Object.FindObjectsOfType<ZombieWaveArrowTrail>()) sb.AppendLine("arrow at " + Ground(a.transform));
            foreach (ZombieTruck t in Object.FindObjectsOfType<ZombieTruck>()) sb.AppendLine("truck at " + Ground(t.transform));
            foreach (AttackTruck t in Object.FindObjectsOfType<AttackTruck>()) sb.AppendLine("war truck at " + Ground(t.transform));
            foreach (ZombieWaveButton b in Object.FindObjectsOfType<ZombieWaveButton>())
                if (Shown(b.gameObject)) sb.AppendLine("call " + (b.coolTimeSprite.fillAmount > 0f ? "cooling " + b.coolTimeSprite.fillAmount.ToString("0.00") : b.widget.alpha < 1f ? "busy" : "ready"));
            ZombieWaveCanvas wave = GameManager.Instance != null ? GameManager.Instance.zombieWaveCanvas : null;
            if (wave != null && Shown(wave.gameObject) && wave.waveWaringSprite.alpha > 0f) sb.AppendLine("warning zombies coming");
            // The progress timer is scaled above 1 only while it pulses.
            if (wave != null && Shown(wave.gameObject) && wave.waveProgressTimer.transform.localScale.x > 1.01f) sb.AppendLine("warning last seconds");
            if (GameSceneSound.Instance != null)
                foreach (AudioSource a in Object.FindObjectsOfType<AudioSource>().Where(source => source.loop && source.isPlaying))
                {
                    // The clip's index in the clips array is cast to EGameSceneSound, so the enum
                    // order must follow that array. Looping clips not in the array are skipped.
                    int sound = System.Array.IndexOf(GameSceneSound.Instance.clips, a.clip);
                    if (sound >= 0) sb.AppendLine("sound looping " + (EGameSceneSound)sound);
                }
        }

        /// <summary>
        /// Only x and z are shown, one decimal each, for example "1.5,-3.0"; height is ignored.
        /// </summary>
        private static string Ground(Transform t) { return t.position.x.ToString("0.0") + "," + t.position.z.ToString("0.0"); }

        /// <summary>The Game scene's item and skill buttons as they show (count; skill level and next price, "top" past the last level;
        /// "off" where greyed out, taking no touch) and the tower-select mode.</summary>
        private static void Kit(StringBuilder sb)
        {
            ItemManager items = ItemManager.Instance;
            SkillManager skills = SkillManager.Instance;
            if (items == null || skills == null) return;
            List<string> list = items.itemButtonList.Where(b => b != null && Shown(b.gameObject))
                .Select(b => b.ItemType.ToString().Substring(5) + " " + b.itemCountLabel.text + Off(b.boxCollider)).ToList();
            if (list.Count > 0) sb.AppendLine("items " + string.Join(" · ", list));
            Dictionary<int, int> levels = skills.GetSkillArchiveData();
            list = skills.skillButtonList.Where(b => Shown(b.gameObject))
                .Select(b => b.name.Substring(6) + " lv" + (levels.TryGetValue((int)b.type, out int level) ? level : 0)
                    + (b.priceLabel.text == "NO DATA" ? " top" : " price " + b.priceLabel.text) + Off(b.GetComponent<Collider>())).ToList();
            if (list.Count > 0) sb.AppendLine("skills " + string.Join(" · ", list));
            if (items.IsTowerSelectItemMode()) sb.AppendLine("select " + items.GetItemTypeForTowerSelectMode().ToString().Substring(5) + ": tap a tower");
        }

        /// <summary>
        /// A button with no collider counts as on.
        /// </summary>
        private static string Off(Collider c) { return c != null && !c.enabled ? " off" : ""; }

        /// <summary>
        /// A missing or hidden label reads as "", which callers test for.
        /// </summary>
        private static string Text(UILabel label) { return label != null && Shown(label.gameObject) ? label.text : ""; }

        /// <summary>An object's turn on the screen, in whole degrees from -180 to 180.</summary>
        private static int Tilt(Transform t)
        {
            float z = t.localEulerAngles.z;
            // localEulerAngles.z runs from 0 to 360 relative to the parent; 350 becomes -10.
            return Mathf.RoundToInt(z > 180f ? z - 360f : z);
        }

        /// <summary>Whether an object is on the screen: active, and neither it nor a widget or panel above it faded out (NGUI multiplies their alphas).</summary>
        private static bool Shown(GameObject go)
        {
            // Walks every ancestor up to the root; any UIRect on the way with alpha 0 or below
            // hides the object.
            if (!go.activeInHierarchy) return false;
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                // The missions panel waits off the screen's edge until it slides in as the popup on screen.
                if (t.GetComponent<CurrentMissionUI>() != null && (PopupManager.Instance == null || PopupManager.Instance.currentPopup != t.gameObject)) return false;
                UIRect r = t.GetComponent<UIRect>();
                if (r != null && r.alpha <= 0f) return false;
            }
            return true;
        }
    }
}

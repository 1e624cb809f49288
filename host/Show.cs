using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Host
{
    /// <summary>What the screen shows: the scene, the active popups, the Game scene's board and HUD, visible labels with their text, progress bars, the map's stages and passive skill icons.</summary>
    public static class Show
    {
        public static string PathOf(Transform t)
        {
            return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
        }

        public static string Screen()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("== scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + " ==");
            foreach (MonoBehaviour mb in Object.FindObjectsOfType<MonoBehaviour>())
                if (mb.GetType().Name.EndsWith("Popup") && mb.isActiveAndEnabled) sb.AppendLine("popup " + mb.GetType().Name);
            GameObject current = PopupManager.Instance != null ? PopupManager.Instance.currentPopup : null;
            if (current != null && !current.GetComponents<MonoBehaviour>().Any(mb => mb.GetType().Name.EndsWith("Popup"))) sb.AppendLine("popup " + current.name);
            Board(sb);
            foreach (UILabel label in Object.FindObjectsOfType<UILabel>())
                if (label.enabled && Shown(label.gameObject) && !string.IsNullOrEmpty(label.text)) sb.AppendLine("label " + PathOf(label.transform) + ": " + label.text.Replace("\n", " / "));
            foreach (UIProgressBar bar in Object.FindObjectsOfType<UIProgressBar>())
                sb.AppendLine("bar " + PathOf(bar.transform) + ": " + bar.value.ToString("0.00"));
            foreach (MapModeButton b in Object.FindObjectsOfType<MapModeButton>())
                sb.AppendLine("stage " + b.gameMode + ": " + (Shown(b.lockObject) ? "locked" : "unlocked") + (b.playObject.activeInHierarchy ? ", play" : "")
                    + (b.maxTowerPlate.GetComponentInChildren<Block>() != null ? ", max tower " + b.maxTowerPlate.GetComponentInChildren<Block>().Value : "")
                    + (Tilt(b.lockSprite.transform) != 0 ? ", lock tilted " + Tilt(b.lockSprite.transform) + "°" : ""));
            foreach (PassiveSkillIcon icon in Object.FindObjectsOfType<PassiveSkillIcon>())
                sb.AppendLine("passive " + icon.passiveType + ": " + icon.state);
            return sb.ToString().TrimEnd();
        }

        /// <summary>The Game scene's board, its top row (swipe up) first and its columns left to right (swipe right), "." for an
        /// empty tile, a zombie block negative, a ruined building 0; then the HUD numbers as their labels show them.</summary>
        private static void Board(StringBuilder sb)
        {
            Tile[] tiles = Object.FindObjectsOfType<Tile>();
            if (tiles.Length == 0) return;
            int size = (int)Mathf.Sqrt(tiles.Length);
            for (int row = size - 1; row >= 0; row--)
            {
                StringBuilder line = new StringBuilder("board");
                for (int col = 0; col < size; col++)
                {
                    Tile tile = tiles.FirstOrDefault(t => t.Coord == new Vector2(col, row));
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
                if (Shown(wave.gameObject) && Text(wave.waveCountLabel) != "") hud.Add("wave " + Text(wave.waveCountLabel) + " (" + Text(wave.guageBarLabel) + " " + Text(wave.timeTitleLabel).ToLowerInvariant() + " left)");
                if (Shown(game.wallHpUI.gameObject)) hud.Add("wall " + Text(game.wallHpUI.guageBarLabel).Replace(" ", ""));
                if (Shown(game.gameLifeUI.gameObject)) hud.Add("life " + Text(game.gameLifeUI.guageBarLabel));
                if (Shown(game.blitzTimer.gameObject)) hud.Add("time " + Text(game.blitzTimer.guageBarLabel));
            }
            hud.RemoveAll(h => h.StartsWith("score  "));
            if (hud.Count > 0) sb.AppendLine("hud " + string.Join(" · ", hud));
            // Attack ranges drawn on the ground (a held tower's, or all after the info button), with their radius.
            List<string> ranges = tiles.Where(t => t.GetComponent<LineRenderer>() is LineRenderer l && l.enabled && l.startColor.a > 0f && t.CurrentBlock != null)
                .Select(t => t.name + " " + (t.CurrentBlock.TowerData.AttackRange * PassiveData.ATTACK_RANGE).ToString("0.0#")).ToList();
            if (ranges.Count > 0) sb.AppendLine("range " + string.Join(" · ", ranges));
        }

        private static string Text(UILabel label) { return label != null && Shown(label.gameObject) ? label.text : ""; }

        /// <summary>An object's turn on the screen, in whole degrees from -180 to 180.</summary>
        private static int Tilt(Transform t)
        {
            float z = t.localEulerAngles.z;
            return Mathf.RoundToInt(z > 180f ? z - 360f : z);
        }

        /// <summary>Whether an object is on the screen: active, and neither it nor a widget or panel above it faded out (NGUI multiplies their alphas).</summary>
        private static bool Shown(GameObject go)
        {
            if (!go.activeInHierarchy) return false;
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                UIRect r = t.GetComponent<UIRect>();
                if (r != null && r.alpha <= 0f) return false;
            }
            return true;
        }
    }
}

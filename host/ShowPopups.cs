using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Host
{
    public static partial class Show
    {
        /// <summary>What the popups and their buttons show beyond their labels: an alert's buttons, the loading panel, the game over's
        /// share mode (and where its camera stands), the collection's tab and cards (locked or not, new), the tower-continue reward's
        /// cards ("?" face down, the chosen one starred), the remove-ads and collection buttons (with the collection's "new" mark),
        /// the reward-ad truck.</summary>
        private static void PopupParts(StringBuilder sb)
        {
            foreach (GameAlertPopup alert in Object.FindObjectsOfType<GameAlertPopup>())
                if (alert.isActiveAndEnabled) sb.AppendLine("alert buttons " + (alert.okButtonBundleObject.activeSelf ? "OK" : "Yes · No"));
            LoadingUIPannel loading = LoadingUIPannel.Instance;
            if (loading != null && loading.loadingObject != null && Shown(loading.loadingObject)) sb.AppendLine("loading");
            foreach (GameOverPopup over in Object.FindObjectsOfType<GameOverPopup>())
                if (over.isActiveAndEnabled && Shown(over.sharePopupObject))
                {
                    sb.AppendLine("share mode: " + (Shown(over.buttonShare.gameObject) ? "share button" : "camera button"));
                    // Requires a camera tagged MainCamera. The position is printed in whole units.
                    sb.AppendLine("camera at " + Camera.main.transform.localPosition.x.ToString("F0") + " " + Camera.main.transform.localPosition.y.ToString("F0"));
                }

            foreach (CollectionPopup collection in Object.FindObjectsOfType<CollectionPopup>())
                if (collection.isActiveAndEnabled) sb.AppendLine("collection tab " + (Shown(collection.scrollviewTower.gameObject) ? "towers" : "zombies"));
            foreach (TowerCollectionObject card in Object.FindObjectsOfType<TowerCollectionObject>())
                if (Shown(card.gameObject)) sb.AppendLine(Card(card.nameLabel, card.unlockObject, card.newIconSprite));
            foreach (ZombieCollectionObject card in Object.FindObjectsOfType<ZombieCollectionObject>())
                if (Shown(card.gameObject)) sb.AppendLine(Card(card.nameLabel, card.unlockObject, card.newIconSprite));

            foreach (TowerContinueRewardPopup reward in Object.FindObjectsOfType<TowerContinueRewardPopup>())
            {
                if (!reward.isActiveAndEnabled) continue;
                List<KeyValuePair<float, string>> cards = new List<KeyValuePair<float, string>>();
                // Face-down backs and face-up rewards are gathered with their x positions, then
                // sorted so the line reads left to right, for example "? 64* ?".
                foreach (GameObject back in reward.cardObjectList)
                    if (Shown(back)) cards.Add(new KeyValuePair<float, string>(back.transform.localPosition.x, "?"));
                foreach (TowerContinueAdsRewardObject r in reward.adRewardObjectList)
                    if (Shown(r.gameObject) && Shown(r.cardPlateObject))
                        cards.Add(new KeyValuePair<float, string>(r.transform.localPosition.x, r.rewardTowerValue + (r.selectSprite.alpha > 0f ? "*" : "")));
                // Picking is still open while any shown back has its BoxCollider enabled. Every
                // back must carry a BoxCollider.
                bool pick = reward.cardObjectList.Any(back => Shown(back) && back.GetComponent<BoxCollider>().enabled);
                sb.AppendLine("cards " + string.Join(" ", cards.OrderBy(c => c.Key).Select(c => c.Value)) + (pick ? " (pick one)" : ""));
            }

            foreach (RemoveAdButton button in Object.FindObjectsOfType<RemoveAdButton>())
                if (Shown(button.gameObject)) sb.AppendLine("button remove ads");
            foreach (CollectionButton button in Object.FindObjectsOfType<CollectionButton>())
                if (Shown(button.gameObject)) sb.AppendLine("button collection" + (Shown(button.notiNewIcon.gameObject) ? ", new" : ""));
            TileManager tiles = TileManager.Instance;
            Animator truck = tiles != null && tiles.rewardAdsObject_IceCreamTruck != null ? tiles.rewardAdsObject_IceCreamTruck.GetComponent<Animator>() : null;
            // The truck counts as in sight only while the base layer's current state is named
            // "Appear".
            if (truck != null && truck.GetCurrentAnimatorStateInfo(0).IsName("Appear")) sb.AppendLine("reward truck in sight");
        }

        private static string Card(UILabel name, GameObject locked, UISprite newIcon)
        {
            // The card shows as locked while its lock object is shown.
            return "card " + name.text + ": " + (Shown(locked) ? "locked" : "unlocked") + (Shown(newIcon.gameObject) ? ", new" : "");
        }
    }
}

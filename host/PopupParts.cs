using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The parts of the Map and Game scenes for the popups, the store and the ads: the ads object, the loading panel, the store's
    /// buttons, the remove-ads and collection buttons, the collection's and the tower-continue reward's cards, the reward-ad truck.
    /// </summary>
    public static partial class Scenes
    {
        internal static readonly string[] StoreSkus = { "item_undo_5", "item_constructor_3", "item_cleaner_3", "item_vaccine_3", "item_all_3" };

        /// <summary>AdsManager with its AdMob platform on one object, as AdsAdMob reads it: the first keeps itself across scenes, a later scene's copy removes itself.</summary>
        internal static void Ads(SceneBuilder s)
        {
            s.Add<AdsManager>("AdsManager");
            s.Add<AdsAdMob>("AdsManager");
        }

        /// <summary>The Game scene's popup parts; answers the remove-ads button (GameManager.removeAdButtonObject).</summary>
        internal static GameObject GamePopupParts(SceneBuilder s, PopupManager popups, TileManager tiles, Camera cam)
        {
            Ads(s);
            s.Add<LoadingUIPannel>("UI Root/Loading").loadingObject = s.Object("UI Root/Loading/Spinner");
            s.Add<ScreenShotCameraController>("Managers/ScreenShotCameraController");
            s.Add<IPhoneXUI>("UI Root/Top");
            s.Add<DeviceNameUI>("UI Root/DeviceName");

            StorePopup store = popups.storePopupSample.GetComponent<StorePopup>();
            store.iapPurchaseButtonList = new List<IapPurchaseButton>();
            foreach (string sku in StoreSkus)
            {
                IapPurchaseButton button = s.Add<IapPurchaseButton>("Prefabs/storePopupSample/" + sku);
                button.sku = sku;
                s.Add<BoxCollider>("Prefabs/storePopupSample/" + sku);
                store.iapPurchaseButtonList.Add(button);
            }

            RemoveAdButton removeAd = s.Add<RemoveAdButton>("UI Root/Top/RemoveAdButton");
            removeAd.sku = "no_ads";
            s.Add<BoxCollider>("UI Root/Top/RemoveAdButton");
            s.Add<CollectionButton>("UI Root/Top/CollectionButton").notiNewIcon = s.Add<UISprite>("UI Root/Top/CollectionButton/New");
            s.Add<BoxCollider>("UI Root/Top/CollectionButton");

            // The ad reward's own item slot (the generic wiring would hand it the tutorial reward popup's).
            popups.adRewardPopupSample.GetComponent<AdRewardPopup>().rewardItemObject = s.Add<TutorialRewardItem>("Prefabs/adRewardPopupSample/Reward");
            CollectionCards(s, popups.collectionPopupSample.GetComponent<CollectionPopup>());
            RewardCards(s, popups.towerContinueRewardPopupSample.GetComponent<TowerContinueRewardPopup>());
            tiles.rewardAdsObject_IceCreamTruck = RewardTruck(s, cam);
            return removeAd.gameObject;
        }

        /// <summary>The collection: a scroll view (with its panel) and grid per tab, and the card prefabs the tabs fill.</summary>
        private static void CollectionCards(SceneBuilder s, CollectionPopup collection)
        {
            const string path = "Prefabs/collectionPopupSample/";
            foreach (string tab in new[] { "Tower", "Zombie" })
            {
                s.Add<UIPanel>(path + tab + "Scroll");
                UIScrollView scroll = s.Add<UIScrollView>(path + tab + "Scroll");
                UIGrid grid = s.Add<UIGrid>(path + tab + "Scroll/Grid");
                if (tab == "Tower") { collection.scrollviewTower = scroll; collection.gridTower = grid; }
                else { collection.scrollviewZombie = scroll; collection.gridZombie = grid; }
            }
            // A card: its name and text, the plate the tower or zombie stands on, and the lock cover with its condition over it.
            collection.towerCollectionObjectSample = Prefab<TowerCollectionObject>(s, "towerCollectionObjectSample");
            TowerCollectionObject tower = collection.towerCollectionObjectSample.GetComponent<TowerCollectionObject>();
            tower.unlockObject = s.Object("Prefabs/towerCollectionObjectSample/Lock");
            tower.unlockLabel = s.Add<UILabel>("Prefabs/towerCollectionObjectSample/Lock/unlockLabel");
            collection.zombieCollectionObjectSample = Prefab<ZombieCollectionObject>(s, "zombieCollectionObjectSample");
            ZombieCollectionObject zombie = collection.zombieCollectionObjectSample.GetComponent<ZombieCollectionObject>();
            zombie.unlockObject = s.Object("Prefabs/zombieCollectionObjectSample/Lock");
            zombie.unlockWaveLabel = s.Add<UILabel>("Prefabs/zombieCollectionObjectSample/Lock/unlockWaveLabel");
        }

        /// <summary>The tower-continue reward: three face-down cards (tappable backs) and the three rewards laid over them.</summary>
        private static void RewardCards(SceneBuilder s, TowerContinueRewardPopup reward)
        {
            const string path = "Prefabs/towerContinueRewardPopupSample/";
            reward.adRewardObjectList = new List<TowerContinueAdsRewardObject>();
            reward.cardObjectList = new List<GameObject>();
            for (int i = 0; i < 3; i++)
            {
                Vector3 at = new Vector3(-200f + 200f * i, 0f, 0f);
                TowerContinueAdsRewardObject card = s.Add<TowerContinueAdsRewardObject>(path + "Reward" + i);
                card.transform.localPosition = at;
                reward.adRewardObjectList.Add(card);
                GameObject back = s.Add<BoxCollider>(path + "Card" + i).gameObject;
                back.transform.localPosition = at;
                reward.cardObjectList.Add(back);
            }
        }

        /// <summary>The reward-ad ice cream truck beside the board: tapped, it offers a video for an item. It drives in (Appear) when
        /// AdsManager shows it, sending its start and finish events, and waits out of play (Idle, no touch reaches it) otherwise.</summary>
        private static GameObject RewardTruck(SceneBuilder s, Camera cam)
        {
            const string path = "World/RewardAdsTruck";
            RuntimeAnimatorController c = new RuntimeAnimatorController { name = "RewardAdsTruck" };
            c.AddState("Idle", 1f, true).AddBehaviour(ScriptableObject.CreateInstance<OutOfPlay>());
            c.AddState("Appear", 10f, false).AddEvent(0f, "OnAnimationEventStart").AddEvent(10f, "OnAnimationEventFinish");
            c.AddExitTransition("Appear", "Idle");
            s.Add<Animator>(path).runtimeAnimatorController = c;
            RewardAdsObject truck = s.Add<RewardAdsObject>(path);
            truck.mainCamera = cam;
            s.Add<RewardAdsObjectAnimationEvent>(path);
            s.Add<BoxCollider>(path).size = new Vector3(1f, 0.5f, 1f);
            truck.transform.position = new Vector3(3f, 0f, -3f);
            return truck.gameObject;
        }
    }

    /// <summary>A state in which its object waits out of play: its collider takes no touch until the state ends.</summary>
    public sealed class OutOfPlay : StateMachineBehaviour
    {
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { animator.GetComponent<Collider>().enabled = false; }
        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { animator.GetComponent<Collider>().enabled = true; }
    }
}

/*
 * Two-tab collection popup that lists zombies and towers. Each tab's grid is filled from the game
 * data manager only the first time that tab is opened, using pooled copies of a sample object. A
 * flag then stops repeat opens from adding the entries again, and the matching manager's "new"
 * marks are cleared. Start sizes the background and both scroll panels to the camera controller's
 * width, then opens the tower tab. Closing destroys the popup and posts Update_Collection_Status.
 */
using UnityEngine;
using System.Collections.Generic;

public class CollectionPopup : MonoBehaviour
{
    public UISprite bgSprite;
    public UIScrollView scrollviewZombie;
    public UIScrollView scrollviewTower;
    public UIGrid gridZombie;
    public UIGrid gridTower;

    public GameObject zombieCollectionObjectSample;
    public GameObject towerCollectionObjectSample;

    private bool isInitZombieCollection = false;
    private bool isInitTowerCollection = false;

    public UISprite tabTowerSprite;
    public UISprite tabZombieSprite;

    public UILabel tabTowerLabel;
    public UILabel tabZombieLabel;

    // Use this for initialization
    void Start()
    {
        // The casts truncate the controller's sizes to whole numbers.
        int height = (int)SceneSingleton<CameraEffectController>.Instance.height;
        int width = (int)SceneSingleton<CameraEffectController>.Instance.width;
        bgSprite.width = width;
        // Both scroll panels get the controller's width, so the lists span the same width as the
        // background.
        scrollviewZombie.panel.SetRect(0, 0, width, 500);
        scrollviewTower.panel.SetRect(0, 0, width, 500);

        isInitZombieCollection = false;
        isInitTowerCollection = false;

        // Goes through the click handler, so the button sound also plays when the popup opens.
        OnTowerButtonClicked();    
    }

    void Update()
    {
    }

    void InitZombieCollection()
    {
        if (isInitZombieCollection)
        {
            return;
        }

        List<ZombieCollectionData> zombieDataList = Singleton<GameDataManager>.Instance.GetAllZombieDataCollectionList();
        for (int i = 0; i < zombieDataList.Count; i++)
        {
            // A null from the pool skips that entry, and the grid then shows fewer items than the
            // data list holds.
            ZombieCollectionObject zombieCollectionObject = GameObjectPool.Instantiate<ZombieCollectionObject>(zombieCollectionObjectSample);
            if (zombieCollectionObject != null)
            {
                // The local transform is reset after parenting so each entry does not carry the
                // sample's offset, scale or rotation. Reposition then lays the entries out.
                zombieCollectionObject.transform.parent = gridZombie.transform;
                zombieCollectionObject.transform.localScale = Vector3.one;
                zombieCollectionObject.transform.localPosition = Vector3.zero;
                zombieCollectionObject.transform.localRotation = Quaternion.identity;
                zombieCollectionObject.SetZombieData(zombieDataList[i]);
            }
        }
        gridZombie.Reposition();

        // Set only after all entries are built. A second call returns early and does not duplicate
        // the list.
        isInitZombieCollection = true;

        // The "new" marks are cleared only on the first view of the tab, since later views return
        // before reaching here.
        SceneSingleton<ZombieManager>.Instance.ClearNewCollectionZombie();
    }

    void InitTowerCollection()
    {
        if (isInitTowerCollection)
        {
            return;
        }

        List<TowerData> towerDataList = Singleton<GameDataManager>.Instance.GetAllTowerDataList();
        for (int i = 0; i < towerDataList.Count; i++)
        {
            TowerCollectionObject towerCollectionObject = GameObjectPool.Instantiate<TowerCollectionObject>(towerCollectionObjectSample);
            if (towerCollectionObject != null)
            {
                towerCollectionObject.SetTowerData(towerDataList[i]);
                towerCollectionObject.transform.parent = gridTower.transform;
                towerCollectionObject.transform.localScale = Vector3.one;
                towerCollectionObject.transform.localPosition = Vector3.zero;
                towerCollectionObject.transform.localRotation = Quaternion.identity;
            }
        }
        gridTower.Reposition();

        isInitTowerCollection = true;

        SceneSingleton<BlockManager>.Instance.ClearNewCollectionTower();
    }

    public void OnOkButtonClicked()
    {
        GameSceneSound.Instance.PlaySound(EGameSceneSound.ButtonClick);
        SceneSingleton<PopupManager>.Instance.ClosedPopup(gameObject);
        DestroyObject(gameObject);
        SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.Update_Collection_Status);
    }

    public void OnZombieButtonClicked()
    {
        GameSceneSound.Instance.PlaySound(EGameSceneSound.ButtonClick);
        InitZombieCollection();

        scrollviewZombie.gameObject.SetActive(true);
        scrollviewTower.gameObject.SetActive(false);

        // tab01 marks the active tab and tab02 the inactive one. The active label gets the lighter
        // color (185,177,164) and the inactive one the darker color (136,130,124).
        tabTowerSprite.spriteName = "2048_ui_icon_collection_tab02";
        tabZombieSprite.spriteName = "2048_ui_icon_collection_tab01";

        tabTowerLabel.color = new Color(136f / 255f, 130f / 255f, 124f / 255f);
        tabZombieLabel.color = new Color(185f / 255f, 177f / 255f, 164f / 255f);

        
    }

    public void OnTowerButtonClicked()
    {
        GameSceneSound.Instance.PlaySound(EGameSceneSound.ButtonClick);
        InitTowerCollection();
        scrollviewZombie.gameObject.SetActive(false);
        scrollviewTower.gameObject.SetActive(true);

        tabTowerSprite.spriteName = "2048_ui_icon_collection_tab01";
        tabZombieSprite.spriteName = "2048_ui_icon_collection_tab02";

        tabTowerLabel.color = new Color(185f / 255f, 177f / 255f, 164f / 255f);
        tabZombieLabel.color = new Color(136f / 255f, 130f / 255f, 124f / 255f);
    }
}

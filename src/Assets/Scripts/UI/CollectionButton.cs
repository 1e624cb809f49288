/*
 * Keeps the "new" icon on the collection button in step with collection state. The icon shows when
 * the zombie manager reports a newly collected zombie or the block manager reports a new
 * collection tower, and hides otherwise. The check runs once in Start and again on three
 * notifications: all blocks finishing a move, a zombie wave finishing, and a collection status
 * update. Observers are added in Awake and removed in OnDestroy.
 */
using UnityEngine;

public class CollectionButton : MonoBehaviour {

	public UISprite notiNewIcon	= null;

	// Use this for initialization
	void Start () 
	{
		if (ZombieManager.Instance.ExistNewCollectedZombie() || BlockManager.Instance.ExistNewCollectionTower())
		{
			this.notiNewIcon.gameObject.SetActive(true);
		}
		else
		{
			this.notiNewIcon.gameObject.SetActive(false);
		}
	}	
	void Update () 
	{
	}

	#region NotificationCenter
	void Awake()
	{
		// When no notification center instance exists, registration is skipped and the icon is
		// only set once in Start.
		NotificationCenter nc = NotificationCenter.Instance;

		if (nc != null)
		{
			nc.AddObserver(On_BlockManager_AllBlockMoveEnded	,Message.BlockManager_AllBlockMoveEnded);
			nc.AddObserver(On_ZombiekManager_ZombieWave_Finish	,Message.ZombieManager_ZombieWave_Finish);
			nc.AddObserver(On_Update_Collection_Status			,Message.Update_Collection_Status);
		}
	}

	void OnDestroy()
	{
		NotificationCenter nc = NotificationCenter.Instance;

		if (nc != null)
		{
			// Mirrors the registrations in Awake, so the center keeps no handler pointing at a
			// destroyed button.
			nc.RemoveObserver(On_BlockManager_AllBlockMoveEnded);
			nc.RemoveObserver(On_ZombiekManager_ZombieWave_Finish);
			nc.RemoveObserver(On_Update_Collection_Status);
		}
	}

	private void On_BlockManager_AllBlockMoveEnded(Notification notification)
	{
		if (ZombieManager.Instance.ExistNewCollectedZombie() || BlockManager.Instance.ExistNewCollectionTower())
		{
			this.notiNewIcon.gameObject.SetActive(true);
		}
		else
		{
			this.notiNewIcon.gameObject.SetActive(false);
		}
	}

	private void On_ZombiekManager_ZombieWave_Finish(Notification notification)
	{
		if (ZombieManager.Instance.ExistNewCollectedZombie() || BlockManager.Instance.ExistNewCollectionTower())
		{
			this.notiNewIcon.gameObject.SetActive(true);
		}
		else
		{
			this.notiNewIcon.gameObject.SetActive(false);
		}
	}

	private void On_Update_Collection_Status(Notification notification)
	{
		// Only this handler skips inactive buttons; the other two update the icon even while the
		// button is inactive.
		if (this.gameObject.activeSelf == false)
			return;

		if (ZombieManager.Instance.ExistNewCollectedZombie() || BlockManager.Instance.ExistNewCollectionTower())
		{
			this.notiNewIcon.gameObject.SetActive(true);
		}
		else
		{
			this.notiNewIcon.gameObject.SetActive(false);
		}
	}
	#endregion NotificationCenter
}

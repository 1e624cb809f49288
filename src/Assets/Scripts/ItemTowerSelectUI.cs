/*
 * While enabled, the panel shows the damage effect panel's block value, and it hides that value on
 * disable. The cancel button asks the item manager to close the tower select UI for the item type
 * stored by SetItemType.
 */
using UnityEngine;

public class ItemTowerSelectUI : MonoBehaviour
{
    private EItemType itemType;

	// Use this for initialization
	void Start ()
	{
	    
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

    void OnEnable()
    {
        SceneSingleton<UIDamageEffectPanel>.Instance.ShowBlockValue(true);
    }

    void OnDisable()
    {
        SceneSingleton<UIDamageEffectPanel>.Instance.HideBlockValue();
    }

    public void SetItemType(EItemType itemType)
    {
        this.itemType = itemType;
    }

    public void OnCancelButtonClicked()
    {
        SceneSingleton<ItemManager>.Instance.SetTowerSelectUI(itemType, false);
    }
}

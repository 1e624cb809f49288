using UnityEngine;

public class LoadingUIPannel : SceneSingleton<LoadingUIPannel>
{
    public GameObject loadingObject;

	// Use this for initialization
	void Start ()
	{
        // Starts hidden. Show and Hide do nothing when loadingObject is unassigned.
        Hide();
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

    public void Show()
    {
        if (loadingObject)
        {
            loadingObject.SetActive(true);
        }
    }

    public void Hide()
    {
        if (loadingObject)
        {
            loadingObject.SetActive(false);
        }
    }
}

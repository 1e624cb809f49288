/*
 * Each time the object is enabled, picks one of four cloud looks at random, sets matching cloud
 * and shadow sprite names, then resizes both sprites to their native pixel size.
 */
using UnityEngine;

public class CloudObject : MonoBehaviour {

	public UISprite clodeSprite 	= null;
	public UISprite shadowSprite 	= null;

	// Use this for initialization
	void Start () 
	{		
	}

	void OnEnable()
	{
		// The integer overload of Random.Range excludes the upper bound, so rand is 0 to 3 and
		// exactly one branch runs.
		int rand = Random.Range(0, 4);

		if (rand == 0)
		{
			this.clodeSprite.spriteName = "2048_cloud07";
			this.shadowSprite.spriteName = "2048_cloud07_02";
		}
		else if (rand == 1)
		{
			this.clodeSprite.spriteName = "2048_cloud08";
			this.shadowSprite.spriteName = "2048_cloud08_02";
		}
		else if (rand == 2)
		{
			this.clodeSprite.spriteName = "2048_cloud09";
			this.shadowSprite.spriteName = "2048_cloud09_02";
		}
		else if (rand == 3)
		{
			this.clodeSprite.spriteName = "2048_cloud10";
			this.shadowSprite.spriteName = "2048_cloud10_02";
		}
		this.clodeSprite.MakePixelPerfect();
		this.shadowSprite.MakePixelPerfect();
	}

	// Update is called once per frame
	void Update () 
	{
	}
}

/// <summary>
/// Lazily created singleton that holds the SFX and BGM on/off settings, each persisted through
/// Utility under its own key; reads come from memory and every set writes through to storage.
/// </summary>
public class OptionManager
{
	bool mSfx;
	bool mBgm;
	bool mPush;
	
	string sfxFileName;
	string bgmFileName;
	
	#region Constructor

	/// <summary>
	/// On first run, each setting defaults to on and is saved immediately; otherwise the stored
	/// value is loaded.
	/// </summary>
	private OptionManager()
	{
		sfxFileName = "option_sfx_on_off";
		bgmFileName = "option_bgm_on_off";

		if(!Utility.isValueStored(sfxFileName)){
			SFX = true;
		}else
		{
			mSfx = Utility.loadValue<bool>(sfxFileName);
		}
		if(!Utility.isValueStored(bgmFileName))
		{
			mBgm = true;
			Utility.saveValue<bool>(bgmFileName, mBgm);
		}else
		{
			mBgm = Utility.loadValue<bool>(bgmFileName);
		}
	}
	
	#endregion

	#region Public Functions

	public bool SFX
	{
		get
		{
			return mSfx;
		}
		set
		{
			mSfx = value;
			Utility.saveValue<bool>(sfxFileName, mSfx);
		}
	}
	
	public bool BGM
	{
		get
		{
			return mBgm;
		}
		set
		{
			mBgm = value;
			Utility.saveValue<bool>(bgmFileName, mBgm);
		}
	}


	#endregion

	#region Static Public Properties

	static OptionManager __instance;
	public static OptionManager Instance
	{
		get
		{
			if(__instance == null)
			{
				__instance = new OptionManager();
				if(__instance == null)
				{
					UnityEngine.Debug.Log("OptionManager make FAIL.");
				}
			}
			return __instance;
		}
	}
	
	#endregion

}

/*
 * Runs the intro story scene. After a delay the localized text types out, and a continue prompt
 * appears once typing finishes. A tap then fades the screen to gray and loads the Loading scene
 * with Map set as the next scene.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class StorySceneManager : SceneSingleton<StorySceneManager>
{
	private bool isTouched;

	public UILabel textLabel;

	public UILabel continueLabel;

	public UI2DSprite bg;

	public UISprite grayBg;

	private bool isContinue;

	public AudioSource audioSource;
	
	public AudioClip[] audioclip;

	private void Awake()
	{
		this.textLabel.text = Localization.Get("intro_story_0", true);
	}

	private void Start()
	{
		// The labels are hidden at once, and StartLabel shows the text 1.2 seconds later.
		base.Invoke(nameof(StartLabel), 1.2f);
		this.textLabel.gameObject.SetActive(false);
		this.continueLabel.gameObject.SetActive(false);
	}

	private void StartLabel()
	{
		this.textLabel.gameObject.SetActive(true);
		TypewriterEffect typewriter = this.textLabel.GetComponent<TypewriterEffect>();
		// The continue prompt appears one second after typing ends.
		typewriter.onFinished.Add(new EventDelegate(delegate
		{
			base.Invoke(nameof(OnContinue), 1f);
		}));
	}

	public void PlayKeyboardSound()
	{
		// The int overload of Random.Range excludes 4, so audioclip needs at least four entries.
		int index = UnityEngine.Random.Range(0, 4);
		this.audioSource.PlayOneShot(this.audioclip[index]);
	}

	private void OnContinue()
	{
		this.isContinue = true;
		this.continueLabel.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Taps are ignored until the prompt is shown, and only the first tap counts.
	/// </summary>
	public void OnContinueButtonClicked()
	{
		if (!this.isContinue)
		{
			return;
		}
		if (this.isTouched)
		{
			return;
		}
		this.isTouched = true;
		base.StartCoroutine(nameof(SceneOutNLoadScene));
	}

	private void Update()
	{
	}
	
	private IEnumerator SceneOutNLoadScene()
	{
		// Depth 3 puts the gray overlay above the story UI during the fade.
		this.grayBg.depth = 3;
		float elapsed = 0f;
		float duration = 2.6f;
		float startAlpha = this.grayBg.alpha;
		while (this.grayBg.alpha < 1f)
		{
			elapsed += Time.deltaTime;
			// Alpha rises from its start value to 1 over 2.6 seconds; starting from 0, it is 0.5
			// after 1.3 seconds.
			this.grayBg.alpha = Mathf.Lerp(startAlpha, 1f, elapsed / duration);
			yield return null;
		}
		Debug.Log("editor / Load next Scene");
		// Set before loading so the Loading scene goes on to Map.
		LoadingSceneManager.nextSceneName = "Map";
		this.LoadSceneAsync();
		yield return null;
	}

	private IEnumerator LoadSceneAsyncCoroutine()
	{
		AsyncOperation operation = SceneManager.LoadSceneAsync("Loading");
		while (operation.progress < 1f)
		{
			Debug.Log(operation.progress);
			yield return null;
		}
		yield return operation;
	}

	private void LoadSceneAsync()
	{
		base.StartCoroutine(this.LoadSceneAsyncCoroutine());
	}
}

/*
 * Loads the scene named in the static nextSceneName asynchronously while a progress bar eases
 * toward the load progress. Activation is held back until the bar reaches 1.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class LoadingSceneManager : MonoBehaviour
{
    public static string nextSceneName = string.Empty;

    public UITexture textureBg;
    public Texture2D textureNormal;
    public Texture2D textureJapan;
    public UIAnchor anchorLogo;
    public UIProgressBar progress;

    void Awake()
    {
        // Restores normal time, since ProgressCoroutine advances on Time.deltaTime and would stall
        // at a time scale of 0.
        Time.timeScale = 1.0f;
    }

    void Start()
    {
        StopCoroutine("StartMoveScene");
        StartCoroutine("StartMoveScene");
    }

    void Update()
    {
    }

    public static string GetNextSceneName(EGameMode gameMode)
    {
        // This local shadows the static field, so the method only returns a name and changes no
        // state.
        string nextSceneName = string.Empty;

        if (gameMode == EGameMode.Stage_00)
        {
            nextSceneName = "Game_Stage00";
        }
        else if (gameMode == EGameMode.Stage_01)
        {
            nextSceneName = "Game_Stage01";
        }
        else if (gameMode == EGameMode.Stage_02)
        {
            nextSceneName = "Game_Stage02";
        }
        else if (gameMode == EGameMode.Stage_03)
        {
            nextSceneName = "Game_Stage03";
        }
        else if (gameMode == EGameMode.Stage_04)
        {
            nextSceneName = "Game_Stage04";
        }
        else
        {
            nextSceneName = "Game";
        }

        return nextSceneName;
    }

    public IEnumerator StartMoveScene()
    {
        LoadSceneAsync();

        yield return null;
    }

    void LoadSceneAsync()
    {
        StartCoroutine(LoadSceneAsyncCoroutine());
    }

    IEnumerator LoadSceneAsyncCoroutine()
    {
        AsyncOperation asyncOperation = SceneManager.LoadSceneAsync(nextSceneName);
        // While activation is off, Unity's reported progress stops at 0.9. That is why the loop
        // below waits for 0.9 instead of 1.
        asyncOperation.allowSceneActivation = false;

        progress.value = 0;

        IEnumerator loadingCoroutine = ProgressCoroutine(0, 0);

        // Each frame the previous tween is stopped and a new one starts from the bar's current
        // value, so the bar chases the latest progress without two tweens writing at once.
        while (asyncOperation.progress < 0.9f)
        {
            StopCoroutine(loadingCoroutine);
            loadingCoroutine = ProgressCoroutine(progress.value, asyncOperation.progress);
            StartCoroutine(loadingCoroutine);

            yield return null;
        }

        // After the pending tween stops, the bar gets a final 0.2 second ease to 1, and only then
        // is the scene allowed to activate.
        StopCoroutine(loadingCoroutine);
        //이동 프로그래스바 이동 대기
        yield return StartCoroutine(ProgressCoroutine(progress.value, 1));

        asyncOperation.allowSceneActivation = true;

        yield return asyncOperation;
    }

    /// <summary>
    /// Interpolates linearly over 0.2 seconds. For example, going from 0.3 to 0.9, after 0.1
    /// seconds the bar shows 0.6. The last line sets the target exactly.
    /// </summary>
    IEnumerator ProgressCoroutine(float start, float target)
    {
        float time = 0;
        float endTime = 0.2f;

        while (time < endTime)
        {
            time += Time.deltaTime;

            progress.value = Mathf.Lerp(start, target, time / endTime);
            yield return null;
        }

        progress.value = target;
    }
}

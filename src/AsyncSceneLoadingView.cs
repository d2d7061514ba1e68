/*
 * Shows a loading-screen prefab under the canvas tagged MainCanvas and loads a scene
 * asynchronously behind it. The static LoadScene creates the prefab from Resources and starts a
 * coroutine on its view. That coroutine fills the bar over the given time and then lets the new
 * scene activate once loading has reached 0.9.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class AsyncSceneLoadingView : MonoBehaviour
{
    private const string PrefabName = "Prefabs/LoadingScreen";

    [SerializeField] private Slider _loadingProgressBar = null;
    [SerializeField] private Text _loadingPercent = null;

    private AsyncOperation _asyncOperation = null;
    /// <summary>
    /// Cached so each frame's yield reuses one instance instead of allocating a new one.
    /// </summary>
    private WaitForEndOfFrame _waitForEndOfFrame = new WaitForEndOfFrame();

    /// <summary>
    /// 指定シーンを非同期モードで読み込む
    /// </summary>
    /// <param name="sceneName">読み込むシーンの名前</param>
    /// <param name="loadignTime">シーンを読み込む時間</param>
    public static void LoadScene(string sceneName, float loadignTime)
    {
        GameObject canvas = GameObject.FindGameObjectWithTag("MainCanvas");
        // The prefab must carry this component, or GetComponent returns null and the next line
        // throws.
        GameObject asyncSceneLoader = Instantiate(Resources.Load(PrefabName), canvas.transform) as GameObject;

        AsyncSceneLoadingView loadingView = asyncSceneLoader.GetComponent<AsyncSceneLoadingView>();
        loadingView.InitLoadingScene(sceneName, loadignTime);
    }

    /// <summary>
    /// ローディングシーンを生成し、シーン読み込みを開始する
    /// </summary>
    /// <param name="sceneName">読み込むシーンの名前</param>
    /// <param name="loadignTime">シーンを読み込む時間</param>
    private void InitLoadingScene(string sceneName , float loadignTime)
    {
        StartCoroutine(StartLoadingScene(sceneName, loadignTime));
    }

    /// <summary>
    /// 指定されたシーンの非同期読み込みをする
    /// </summary>
    /// <param name="sceneName">読み込むシーンの名前</param>
    /// <param name="loadignTime">シーンを読み込む時間</param>
    /// <returns>IEnumerator</returns>
    private IEnumerator StartLoadingScene(string sceneName, float loadignTime)
    {
        _loadingProgressBar.value = 0.0f;
        _loadingPercent.text = 0.0f.ToString("P0");

        yield return new WaitForSeconds(0.25f);

        _asyncOperation = SceneManager.LoadSceneAsync(sceneName);
        // Holding activation keeps the loading screen up until the timed fill ends, and Unity
        // stops progress at 0.9 meanwhile.
        _asyncOperation.allowSceneActivation = false;

        // The fill is time-based, not load-based: with loadignTime 2 it reads 0.5 after one
        // second.
        for (float countTimer = 0, fillAmount = 0; fillAmount < 1.0f; countTimer += Time.smoothDeltaTime)
        {
            fillAmount = countTimer / loadignTime;

            if (fillAmount > 1.0f)
            {
                fillAmount = 1.0f;
            }

            yield return _waitForEndOfFrame;
            _loadingProgressBar.value = fillAmount;
            _loadingPercent.text = fillAmount.ToString("P0");
        }

        // 0.9 is where a load with activation disallowed stops advancing.
        while (_asyncOperation.progress < 0.9f)
        {
            yield return null;
        }

        _asyncOperation.allowSceneActivation = true;
    }
}

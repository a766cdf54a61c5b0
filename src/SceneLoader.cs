using System.Collections;
using Code.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Persistent loader that shows a progress bar while scenes load asynchronously.
/// </summary>
public class SceneLoader : GameMonoBehaviour
{
    public GameObject loadingScreen;
    public Slider progressBar;
    public static SceneLoader Instance;

    private void Awake()
    {
        // Ensure only one instance of SceneLoader exists
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (Instance != this)
        {
            // The duplicate is destroyed, but the loading-scene check below still runs on it
            // during this Awake.
            Destroy(gameObject);
        }

        // Load the connect scene if the current scene is the loading scene
        if (SceneManager.GetActiveScene().name == SceneNames.Loading)
        {
            LoadScene(SceneNames.Connect);
        }
    }

    // Public method to be called by other scripts to load a new scene
    public void LoadScene(string sceneName)
    {
        StartCoroutine(LoadAsynchronously(sceneName));
    }

    // Coroutine to load the scene asynchronously
    private IEnumerator LoadAsynchronously(string sceneName)
    {
        AsyncOperation operation = SceneManager.LoadSceneAsync(sceneName);
        loadingScreen.SetActive(true);

        while (!operation.isDone)
        {
            // Unity reports progress up to 0.9 until activation, so dividing by 0.9 lets the bar
            // reach full.
            float progress = Mathf.Clamp01(operation.progress / 0.9f);
            progressBar.value = progress;
            yield return null;
        }

        // Hide the loading screen after the scene has loaded
        loadingScreen.SetActive(false);
    }
}

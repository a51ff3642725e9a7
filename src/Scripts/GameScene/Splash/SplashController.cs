/*
 * Initialises LocalManager on Awake, waits one second after Start, then initialises UtilPush and
 * loads the Lobby scene asynchronously, hiding root once a scene has loaded.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class SplashController : MonoBehaviour
{
    public GameObject root;

    private void Awake()
    {
        SingletonMonoBehaviour<LocalManager>.Instance.Init();
    }

    // Use this for initialization
    void Start ()
    {
        // Load is called by its name as a string, so renaming the method breaks this without a
        // compile error.
        Invoke("Load", 1.0f);
    }

    private void Load()
    {
        UtilPush.Init();

        SceneManager.sceneLoaded += OnSceneLoaded;
        SceneManager.LoadSceneAsync("Lobby");
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode loadSceneMode)
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
        root.SetActive(false);
    }
}

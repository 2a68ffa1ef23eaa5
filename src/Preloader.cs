using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Sits in the first scene, is kept across loads and opens the menu once it starts.
/// </summary>
public class Preloader : MonoBehaviour
{
    public static Preloader Instance;

    private void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    private void Start()
    {
        LoadNewScene("Menu");
    }

    public void LoadNewScene(string sceneName)
    {
        SceneManager.LoadScene(sceneName);
    }

    public string GetCurrentScene()
    {
        return SceneManager.GetActiveScene().name;
    }
}

using UnityEngine;

/// <summary>
/// Lives for the whole run: the current game mode, the customize flag and the player's config.
/// </summary>
public class MainRoot : MonoBehaviour
{
    public static MainRoot Instance;

    public GAMEMODE gameMode;
    public bool isOpenCustomize;
    public UserConfig userConfig = new UserConfig();

    private void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }
}

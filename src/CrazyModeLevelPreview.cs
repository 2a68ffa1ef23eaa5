using TMPro;
using UnityEngine;

/// <summary>
/// One Crazy Cup level tile: its number and a star for each of its three stages passed.
/// </summary>
public class CrazyModeLevelPreview : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI levelText;
    [SerializeField] private GameObject star1;
    [SerializeField] private GameObject star2;
    [SerializeField] private GameObject star3;

    public void InitCrazyLevelPreview(int level)
    {
        levelText.text = (level + 1).ToString();
        GameObject[] stars = { star1, star2, star3 };
        for (int s = 0; s < stars.Length; s++)
        {
            stars[s].SetActive(MainRoot.Instance.userConfig.levelStage > level * 3 + s);
        }
    }
}

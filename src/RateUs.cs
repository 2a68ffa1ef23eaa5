using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The rating prompt. Rating once stops it from showing again; Later only closes it.
/// </summary>
public class RateUs : MonoBehaviour
{
    [SerializeField] private Button rateBtn;
    [SerializeField] private Button laterBtn;

    private void OnEnable()
    {
        rateBtn.onClick.AddListener(Rate);
        laterBtn.onClick.AddListener(ClosePanel);
    }

    private void OnDisable()
    {
        rateBtn.onClick.RemoveAllListeners();
        laterBtn.onClick.RemoveAllListeners();
    }

    public void OpenPanel()
    {
        gameObject.SetActive(true);
    }

    private void Rate()
    {
        MainRoot.Instance.userConfig.stopShowingRateUs = true;
        ClosePanel();
    }

    private void ClosePanel()
    {
        gameObject.SetActive(false);
    }
}

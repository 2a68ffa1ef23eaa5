using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A message panel with an OK button, or a question with Yes and No.
/// </summary>
public class PopUpUI : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI text;
    [SerializeField] private Button okBtn;
    [SerializeField] private Button yesBtn;
    [SerializeField] private Button noBtn;

    /// <summary>
    /// OK closes the panel, then calls onClose.
    /// </summary>
    public void Open(string message, Action onClose = null)
    {
        Show(message, false);
        okBtn.onClick.AddListener(() =>
        {
            Close();
            onClose?.Invoke();
        });
    }

    /// <summary>
    /// Yes closes the panel, then calls onYes; No only closes it.
    /// </summary>
    public void OpenQuestion(string message, Action onYes)
    {
        Show(message, true);
        yesBtn.onClick.AddListener(() =>
        {
            Close();
            onYes?.Invoke();
        });
        noBtn.onClick.AddListener(Close);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    private void Show(string message, bool isQuestion)
    {
        okBtn.onClick.RemoveAllListeners();
        yesBtn.onClick.RemoveAllListeners();
        noBtn.onClick.RemoveAllListeners();
        okBtn.gameObject.SetActive(!isQuestion);
        yesBtn.gameObject.SetActive(isQuestion);
        noBtn.gameObject.SetActive(isQuestion);
        text.text = message;
        gameObject.SetActive(true);
    }
}

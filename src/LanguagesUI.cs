/*
 * Lets the player pick a language from a row of buttons and apply it. Each child of
 * languageButtons is named with the language it stands for. Clicking a child only records and
 * highlights the choice. Confirming either closes the panel when nothing changed, or switches
 * LeanLocalization, re-localizes names through ServiceXML and reloads the Menu scene. Listeners
 * are attached in OnEnable and removed in OnDisable, so reopening the panel does not stack
 * duplicate handlers.
 */
using UnityEngine;
using UnityEngine.UI;
using Lean.Localization;
using TMPro;
public class LanguagesUI : MonoBehaviour
{
    [SerializeField] private Button confirmBTN;
    [SerializeField] private Button closeBTN;
    [SerializeField] private Transform languageButtons;

    /// <summary>
    /// Pending choice, reset to the live language on every enable; it only takes effect when
    /// ConfirmNewLanguage runs.
    /// </summary>
    string selectedLanguage;

    void Start()
    {    
    }

    private void OnEnable()
    {
        selectedLanguage = LeanLocalization.CurrentLanguage;
        HighlightSelected();


        foreach (Transform item in languageButtons)
        {
            // Copied into a local so each lambda passes its own button's name.
            string btnname = item.name;
            item.GetComponent<Button>().onClick.AddListener(()=> { SetNewLanguage(btnname); });
        }
        closeBTN.onClick.AddListener(ClosePanel);
        confirmBTN.onClick.AddListener(ConfirmNewLanguage);
    }

    private void OnDisable()
    {
        foreach (Transform item in languageButtons)
        {
            item.GetComponent<Button>().onClick.RemoveAllListeners();
        }
        closeBTN.onClick.RemoveAllListeners();
        confirmBTN.onClick.RemoveAllListeners();
    }

    private void SetNewLanguage(string language)
    {
        selectedLanguage = language;
        HighlightSelected();
    }

    private void ConfirmNewLanguage()
    {
        if (selectedLanguage == LeanLocalization.CurrentLanguage)
        {
            // ClosePanel posts the click sound itself.
            ClosePanel();
            return;
        }
        else
        {
            // The language is set before LocalizeNames so names are rebuilt in the new language;
            // the scene reload then redraws the UI with it.
            LeanLocalization.CurrentLanguage = selectedLanguage;
            ServiceXML.Instance.LocalizeNames();
            Preloader.Instance.LoadNewScene("Menu");
        }
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
    }

    /// <summary>
    /// The button whose name equals selectedLanguage is drawn fully opaque and every other button
    /// at half alpha; if no name matches, all are dimmed. Each child needs an Image on itself and a
    /// TextMeshProUGUI on itself or a child.
    /// </summary>
    private void HighlightSelected()
    {
        Color selectedColor = Color.white;
        Color unselectedColor = new Color(1, 1, 1, 0.5f);

        foreach (Transform item in languageButtons)
        {
            if (item.name == selectedLanguage)
            {
                item.GetComponent<Image>().color = selectedColor;
                item.GetComponentInChildren<TextMeshProUGUI>().color = selectedColor;
            }
            else
            {
                item.GetComponent<Image>().color = unselectedColor;
                item.GetComponentInChildren<TextMeshProUGUI>().color = unselectedColor;
            }
        }
        // OnEnable calls this method too, so the click sound also plays when the panel opens.
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
    }

    void ClosePanel()
    {
        // Deactivating the panel triggers OnDisable, which strips the button listeners.
        this.gameObject.SetActive(false);
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
    }


}

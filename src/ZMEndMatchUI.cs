/*
 * Runs the end-of-match screen of the wave mode: it shows the wave reached and the best wave,
 * captures a square screenshot for the share preview, and offers a rematch. OpenEndMatch is the
 * entry point. It reads the neIsAdWatched and neAreCoinsSpend flags on zmManager to choose the
 * rematch offer: a rewarded ad first, then 200 coins, then none. It also starts a countdown that
 * hides the rematch panel when it runs out. Rematching sets those flags and StartNew clears them.
 * The texture captured by TakeSS stays in screenshot so that sharing can reuse it.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using Lean.Localization;
using TMPro;
using UnityEngine.SceneManagement;
using Fabric.Crashlytics;

public class ZMEndMatchUI : MonoBehaviour
{
    public GameObject endMatchPanel;

    [SerializeField] private GameObject rematchPanel;
    [SerializeField] private PopUpUI popUp;

    [Header("Rematch")]
    [SerializeField] private Slider adSlider;
    [SerializeField] private Button rematchButton;
    /// <summary>
    /// Countdown length in seconds for the rematch offer; with SetUpdate(true) it runs on unscaled
    /// time.
    /// </summary>
    [SerializeField] private float sliderTime = 10.0f;

    [Header("Variables to change button state")]
    [SerializeField] private Sprite adSprite;
    [SerializeField] private Sprite coinsSprite;
    [SerializeField] private GameObject adText;
    [SerializeField] private GameObject coinsText;

    [Header("Share")]
    [SerializeField] private GameObject sharePanel;
    [SerializeField] private Image playerImg;
    [SerializeField] private TextMeshProUGUI scoreTxt;
    [SerializeField] private Image sharePreviewImg;
    [SerializeField] private Button shareButton;
    private Sprite sharePreviewSprite;

    [Space]
    [SerializeField] private Button homeButton;
    [SerializeField] private Button startNewButton;
    [SerializeField] private TextMeshProUGUI resultText;
    [SerializeField] private TextMeshProUGUI bestText;

    [Space]
    [SerializeField] private ZMManager zmManager;

    private bool eventSent;

    /// <summary>
    /// Square capture kept between calls; it is replaced on each TakeSS and reused by
    /// TakeSSAndShare.
    /// </summary>
    private Texture2D screenshot;

    #region Monobehaviour
    /// <summary>
    /// Listeners are added here and removed in OnDisable, so toggling the object never stacks
    /// duplicate handlers.
    /// </summary>
    private void OnEnable()
    {
        startNewButton.onClick.AddListener(() => StartNew());
        homeButton.onClick.AddListener(() => Home());
        shareButton.onClick.AddListener(() => ShareScreenshotWithText());
    }

    private void OnDisable()
    {
        startNewButton.onClick.RemoveAllListeners();
        homeButton.onClick.RemoveAllListeners();
        shareButton.onClick.RemoveAllListeners();
        // rematchButton has no listener added in OnEnable; its handler is bound in
        // SwitchRestartButtonState.
        rematchButton.onClick.RemoveAllListeners();
    }
    #endregion

    public void OpenEndMatch()
    {
        endMatchPanel.SetActive(true);

        resultText.text = zmManager.currentWaveIndex.ToString ();
        ManageBest();
        StartCoroutine(TakeSS());

        // Offer order: ad while no ad has been watched, coins once an ad was used, and no rematch
        // after coins were spent.
        if (!zmManager.neIsAdWatched)
        {
            SwitchRestartButtonState(0);
        }
        else if(!zmManager.neAreCoinsSpend)
        {
            SwitchRestartButtonState(1);
        }
        else
        {
            Debug.Log("False");
            rematchPanel.SetActive(false);
            eventSent = true;
        }

        SetTimer();
    }

    private void ManageBest()
    {
        // A strictly greater wave counts as a new best, so equalling the record shows "Best" with
        // the stored value.
        if (zmManager.currentWaveIndex > MainRoot.Instance.userConfig.lastWave)
        {
            bestText.text = LeanLocalization.GetTranslationText("New Best") + " " + zmManager.currentWaveIndex;
            MainRoot.Instance.userConfig.lastWave = zmManager.currentWaveIndex;
        }
        else
        {
            bestText.text = LeanLocalization.GetTranslationText("Best") + " " + MainRoot.Instance.userConfig.lastWave;
        }
    }

    private void SetTimer()
    {
        // A countdown still running is stopped first, so its OnComplete cannot hide the panel early.
        adSlider.DOKill();
        // The slider is refilled, then tweened linearly to 0 over sliderTime; the tween is
        // unscaled, so it still runs when Time.timeScale is 0.
        adSlider.value = adSlider.maxValue;
        adSlider.DOValue(0, sliderTime).SetUpdate(true).SetEase(Ease.Linear).OnComplete(() =>
        {
            Debug.Log("False");
            rematchPanel.SetActive(false);

            if(!eventSent)
            {
                eventSent = true;
            }
        });
    }

    private void SwitchRestartButtonState(int state)
    {
        // Home and Start New stay hidden for 5 real seconds each time the rematch offer is set up.
        StartCoroutine(DeactAndActButtons());

        if(state == 0) // 0 - для рекламы
        {
            // With no rewarded video ready, the coin offer is shown instead, but only if ads are
            // not removed and ads_rate is not 0; otherwise the button keeps its previous look and
            // handler.
            if (!ServiceIronSource.Instance.CheckRewardBasedVideo())
            {
                if (PlayerPrefs.GetInt("ads_removed", 0) != 1 && PlayerPrefs.GetInt("ads_rate", 1) != 0)
                {
                    SwitchRestartButtonState(1);
                }
                return;
            }

            rematchButton.image.sprite = adSprite;

            // Clearing first keeps exactly one rematch handler on the button when the state
            // switches.
            rematchButton.onClick.RemoveAllListeners();
            rematchButton.onClick.AddListener(() => RematchForAd());

            adText.SetActive(true);
            coinsText.SetActive(false);
        }
        else if(state == 1) // 1 - для монет
        {
            rematchButton.image.sprite = coinsSprite;

            rematchButton.onClick.RemoveAllListeners();
            rematchButton.onClick.AddListener(() => RematchForCoins());

            adText.SetActive(false);
            coinsText.SetActive(true);
        }
    }

    private IEnumerator DeactAndActButtons()
    {
        homeButton.gameObject.SetActive(false);
        startNewButton.gameObject.SetActive(false);

        yield return new WaitForSecondsRealtime(5);

        homeButton.gameObject.SetActive(true);
        startNewButton.gameObject.SetActive(true);
    }

    private void StartNew()
    {
        // Clearing both flags makes the next end of match offer the ad rematch again.
        zmManager.neIsAdWatched = false;
        zmManager.neAreCoinsSpend = false;

        zmManager.Restart();
        endMatchPanel.SetActive(false);
        rematchPanel.SetActive(true);

        adSlider.DOKill();
        adSlider.value = adSlider.maxValue;
    }

    private void Home()
    {
        // Time.timeScale persists across scene loads, so it is reset before the menu loads.
        Time.timeScale = 1;
        Preloader.Instance.LoadNewScene("Menu");
        if (!eventSent)
        {
            eventSent = true;
        }
    }

    private IEnumerator DeactAndActRestart()
    {   
        // Disabling the Button component, not its GameObject, keeps it visible but unclickable for
        // one real second.
        startNewButton.enabled = false;
        yield return new WaitForSecondsRealtime(1.0f);
        startNewButton.enabled = true;
    }

    private void RematchForAd()
    {
        StartCoroutine(DeactAndActRestart());

        // A false return means no ad was shown. The popup's close action restores the panel and
        // the timer and switches the offer to coins.
        if (!ServiceIronSource.Instance.CallShowRewardedVideo(WatchAdCallback))
        {
            popUp.Open(LeanLocalization.GetTranslationText("No Adds"), () =>
            {
                Debug.Log("True");
                rematchPanel.SetActive(true);
                SetTimer();

                SwitchRestartButtonState(1);
            });

            return;
        }
    }

    private void WatchAdCallback(bool success)
    {
        // A failed or skipped ad leaves the screen unchanged, so the player can still use the
        // remaining buttons.
        if (success)
        {
            zmManager.neIsAdWatched = true;

            zmManager.RestartAfterAds();
            endMatchPanel.SetActive(false);

            Debug.Log("True");
            rematchPanel.SetActive(true);

            adSlider.DOKill();
            adSlider.value = adSlider.maxValue;
        }
    }

    private void RematchForCoins()
    {
        // The coin rematch costs 200 soft currency. Setting both flags means the next OpenEndMatch
        // shows no rematch.
        if (MainRoot.Instance.userConfig.softCurrency >= 200)
        {
            MainRoot.Instance.userConfig.softCurrency -= 200;

            zmManager.neIsAdWatched = true;
            zmManager.neAreCoinsSpend = true;

            zmManager.RestartAfterAds();

            Debug.Log("False");
            endMatchPanel.SetActive(false);

            adSlider.DOKill();
            adSlider.value = adSlider.maxValue;
        }
        else
        {
            popUp.Open(LeanLocalization.GetTranslationText("NoMoney"), null);
            rematchPanel.SetActive(false);
        }
    }

    // ShareScreenshot
    private void PrepareScreenshot()
    {
        // The preview sprite is looked up by the player's team name, first in the regular team
        // list and then in the crazy list. If neither list matches, the image gets null.
        Sprite s = ServiceSprites.Instance.GetTeamColoredPreviews().Find(q => q.name == MainRoot.Instance.userConfig.currentPlayerTeam);

        if (s == null)
        {
            s = ServiceSprites.Instance.GetCrazyTeamColoredPreviews().Find(q => q.name == MainRoot.Instance.userConfig.currentPlayerTeam);
        }

        playerImg.sprite = s;
        scoreTxt.text = zmManager.currentWaveIndex.ToString ();
    }

    public void ShareScreenshotWithText()
    {
        PrepareScreenshot();

        StartCoroutine(TakeSSAndShare());

        ServiceFirebaseAnalytics.Instance.LogShareScore();
        ServiceGameAnalytics.Instance.LogShareScore();

        Crashlytics.Log("shared_score");
    }

    private IEnumerator TakeSS()
    {
        PrepareScreenshot();

        sharePanel.SetActive(true);

        // ReadPixels must wait for end of frame so it reads the fully rendered frame, with
        // sharePanel visible in it.
        yield return new WaitForEndOfFrame();

        // The previous match's capture is released before a new one is made.
        if (screenshot != null)
        {
            Destroy(screenshot);
            Destroy(sharePreviewSprite);
        }
        // The capture is a centred square as wide as the screen. For a 1080x1920 screen, y = 960 −
        // 540 = 420, so rows 420 to 1500 are read.
        screenshot = new Texture2D(Screen.width, Screen.width, TextureFormat.RGB24, false);
        screenshot.ReadPixels(new Rect(0, Screen.height / 2 - Screen.width / 2, Screen.width, Screen.width), 0, 0);
        screenshot.Apply();
        sharePreviewSprite = Sprite.Create(screenshot, new Rect(0.0f, 0.0f, screenshot.width, screenshot.width), new Vector2(0.5f, 0.5f), 100.0f);

        sharePreviewImg.sprite = sharePreviewSprite;

        // After capture, the panel shrinks to 0.29 scale and moves up 120 over half a second. It
        // is then hidden, and its position and scale are reset for the next capture.
        sharePanel.transform.DOScale(0.29f, 0.5f).SetUpdate(true).SetEase(Ease.InOutCubic);
        sharePanel.transform.DOLocalMoveY(120, 0.5f).SetUpdate(true).SetEase(Ease.InOutCubic).OnComplete(() =>
        {
            sharePanel.SetActive(false);
            sharePanel.transform.localPosition = Vector3.zero;
            sharePanel.transform.localScale = Vector3.one;
        });
    }

    private IEnumerator TakeSSAndShare()
    {
        yield return new WaitForEndOfFrame();

        // The end-of-match capture is reused when it exists; otherwise the current screen is
        // captured with the same square crop.
        if (screenshot == null)
        {
            screenshot = new Texture2D(Screen.width, Screen.width, TextureFormat.RGB24, false);
            screenshot.ReadPixels(new Rect(0, Screen.height / 2 - Screen.width / 2, Screen.width, Screen.width), 0, 0);
            screenshot.Apply();
        }

        string filePath = Path.Combine(Application.temporaryCachePath, "shared img.png");

        // The PNG is written to the temp cache under a fixed name, overwriting any earlier share
        // file, and the native share sheet is given its path.
        File.WriteAllBytes(filePath, screenshot.EncodeToPNG());

        new NativeShare()
        .AddFile(filePath, null)
        .SetSubject("Scroll Soccer").SetText(LeanLocalization.GetTranslationText("ShareDefault"))
        .Share();
    }
}

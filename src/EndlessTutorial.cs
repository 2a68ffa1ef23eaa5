/*
 * Runs a first-play tutorial in the endless mode, then hands over to live play. It hides gameplay
 * and pans the camera down. It then steps through Spine animations shown over a tint, with a fixed
 * chain of stages: swipe demo, a short free scroll, body parts and angles, scoring a goal, then
 * play with the ball and timer. Each stage's coroutine ends by attaching one listener to the
 * shared OK button, and that close method strips the listener and starts the next coroutine. A
 * goal reported through EndlessManager.goalPlayer marks the tutorial done and leads back to the
 * menu.
 */
using DG.Tweening;
using Fabric.Crashlytics;
using Lean.Localization;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class EndlessTutorial : MonoBehaviour
{
    [SerializeField] private GameObject tutorialWall;
    [SerializeField] private GameObject dynamicObjects;
    [SerializeField] private List<GameObject> topPanel;
    [SerializeField] private PopUpUI popUp;
    [SerializeField] private GameObject ball;
    [SerializeField] private Transform cameraTransform;
    [SerializeField] private GameObject tint;
    [SerializeField] private SkeletonGraphic tutorialAnimation;
    [SerializeField] private Button okBTN;
    [SerializeField] private Transform leftScrollPosition;
    [SerializeField] private Transform rightScrollPosition;
    [SerializeField] private PlayerTeamController scrollController;
    private float screenHeight;
    [SerializeField] private GameObject welcomeText;
    [SerializeField] private GameObject thumbsText;
    [SerializeField] private GameObject bodyPartsText;
    [SerializeField] private GameObject scoreText;

    void Start()
    {
        screenHeight = Camera.main.orthographicSize;

        // GetInt returns 0 for a missing key, so a first run starts the tutorial; Goal stores 1,
        // so later runs skip it.
        if (PlayerPrefs.GetInt("tutor") == 0)
        {
            StartTutorial();
        }
    }

    private void StartTutorial()
    {
        GameManagers.instance.isScrollPlayerController = true;
        welcomeText.SetActive(true);
        tutorialWall.SetActive(true);
        dynamicObjects.SetActive(false);
        foreach (GameObject g in topPanel)
        {
            g.SetActive(false);
        }

        // Subscribed only when the tutorial runs; OnDisable unsubscribes, which is harmless when
        // Goal was never added.
        EndlessManager.goalPlayer += Goal;
        // Zero scale hides the player team until StartSwipeAnimation sets it back to one after the
        // camera pan.
        scrollController.transform.localScale = Vector3.zero;
        ball.SetActive(false);
        cameraTransform.position = new Vector3(0, 35, -10);
        // The camera pans 35 units down to y 0 over 5 seconds, and the swipe stage starts only
        // when the tween completes.
        cameraTransform.DOMoveY(0, 5).OnComplete(() => StartCoroutine(StartSwipeAnimation()));
    }

    private void OnDisable()
    {
        EndlessManager.goalPlayer -= Goal;
    }

    IEnumerator StartSwipeAnimation()
    {
        // Disabled so the player cannot scroll while the swipe demo plays.
        scrollController.enabled = false;
        scrollController.transform.localScale = Vector3.one;
        yield return new WaitForSeconds(1f);
        welcomeText.SetActive(false);
        tint.SetActive(true);
        okBTN.gameObject.SetActive(false);
        thumbsText.SetActive(true);
        tutorialAnimation.AnimationState.SetAnimation(0, "Swipe Begin", false);
        yield return new WaitForSeconds(1.5f);
        tutorialAnimation.AnimationState.SetAnimation(0, "Swipe Cycle", true);
        yield return new WaitForSeconds(2.5f);
        okBTN.gameObject.SetActive(true);
        // The button appears only after 1 + 1.5 + 2.5 = 5 seconds, so the demo cannot be skipped
        // before it has cycled.
        okBTN.onClick.AddListener(CloseSwipeAnimation);
        Firebase.Analytics.FirebaseAnalytics.SetCurrentScreen("Tutorial", "Tutorial");
        Crashlytics.Log("started_tutorial");
    }

    private void CloseSwipeAnimation()
    {
        // Each stage adds exactly one listener to the same button, so clearing them here keeps a
        // later press from also firing this stage again.
        okBTN.onClick.RemoveAllListeners();
        okBTN.gameObject.SetActive(false);
        StartCoroutine(CloseSwipeAnimationCoroutine());
    }

    IEnumerator CloseSwipeAnimationCoroutine()
    {
        tutorialAnimation.AnimationState.SetAnimation(0, "Swipe End", false);
        yield return new WaitForSeconds(0.5f);
        thumbsText.SetActive(false);
        tint.SetActive(false);
        ServiceFirebaseAnalytics.Instance.LogTutorialComplete("swipe_tutorial");
        ServiceGameAnalytics.Instance.LogTutorialComplete("swipe_tutorial");
        Crashlytics.Log("complete_tutorial_swipe");
        StartCoroutine(LetPlayerScroll());
    }

    IEnumerator LetPlayerScroll()
    {
        // Scrolling is enabled for 3 seconds of free practice, then disabled again behind the tint
        // for the next panel.
        scrollController.enabled = true;

        yield return new WaitForSeconds(3f);

        tint.SetActive(true);
        scrollController.enabled = false;
        bodyPartsText.SetActive(true);
        tutorialAnimation.AnimationState.SetAnimation(0, "Parts", false);
        yield return new WaitForSeconds(3.5f);
        tutorialAnimation.AnimationState.SetAnimation(0, "Angles", true);
        yield return new WaitForSeconds(5);
        okBTN.gameObject.SetActive(true);
        // As in the swipe stage, OK appears only after the 3.5 + 5 second animations.
        okBTN.onClick.AddListener(CloseCollisionAnimation);
    }

    private void CloseCollisionAnimation()
    {
        okBTN.onClick.RemoveAllListeners();
        okBTN.gameObject.SetActive(false);
        bodyPartsText.SetActive(false);
        StartCoroutine(ShowMoveForward());
    }

    IEnumerator ShowMoveForward()
    {
        tutorialAnimation.AnimationState.SetAnimation(0, "Score Goal Begin", false);
        yield return new WaitForSeconds(0.4f);
        tutorialAnimation.AnimationState.SetAnimation(0, "Score Goal", true);

        yield return new WaitForSeconds(2.2f);
        okBTN.gameObject.SetActive(true);
        okBTN.onClick.AddListener(CloseMoveForwardAnimation);
    }

    private void CloseMoveForwardAnimation()
    {
        okBTN.onClick.RemoveAllListeners();
        okBTN.gameObject.SetActive(false);
        StartCoroutine(CloseAnimations());
    }

    IEnumerator CloseAnimations()
    {
        tutorialAnimation.AnimationState.SetAnimation(0, "Score Goal End", false);
        yield return new WaitForSeconds(0.5f);
        tint.SetActive(false);
        // Controls, ball and timer all start together once the tint is gone.
        scrollController.enabled = true;
        ball.SetActive(true);
        EndlessManager.instance.StartTimer();
        yield return new WaitForSeconds(2f);
        // Shown for 2 seconds, from the ball's launch until the end of this coroutine.
        scoreText.SetActive(true);
        GameManagers.instance.ballSpeed = 10.6f;
        GameManagers.instance.ball.GetComponent<Animator>().enabled = true;
        if(GameManagers.instance != null && GameManagers.instance.ball != null)
        {
            GameManagers.instance.ball.GetComponent<BallController>().StartAnimation();
        }
        GameManagers.instance.ball.AddVelocity(-1);
        yield return new WaitForSeconds(2f);
        scoreText.SetActive(false);
    }

    private void Goal()
    {
        // The popup is given a callback that loads the Menu scene, so leaving the tutorial goes
        // through it.
        popUp.Open(LeanLocalization.GetTranslationText("Tutorial completed"), () => Preloader.Instance.LoadNewScene("Menu"));
        // Stored before the analytics calls so the next Start skips the tutorial.
        PlayerPrefs.SetInt("tutor", 1);
        ServiceFirebaseAnalytics.Instance.LogTutorialComplete("goal_tutorial");
        ServiceGameAnalytics.Instance.LogTutorialComplete("goal_tutorial");
        Crashlytics.Log("complete_tutorial_goal");
    }
}

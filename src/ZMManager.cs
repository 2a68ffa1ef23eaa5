/*
 * Runs a zombie-mode round: setup loads the wave list, freezes time and plays a countdown, then
 * the ball is released, time resumes and the current wave spawns its zombie packs on delays while
 * buffs appear on a grid at the wave's cooldown. Calls through the static zombieDied delegate
 * count the wave down, and when it ends the index advances and the next wave spawns. The static
 * gameOver delegate stops play and shows a title animation before the end-match panel opens. Pause
 * sets Time.timeScale to 0, so countdowns and title tweens run on unscaled time.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class ZMManager : MonoBehaviour
{
    public delegate void GameOverEvent();
    public delegate void ZombieDiedEvent();

    /// <summary>
    /// A spawned buff is picked from this list at random, and prefabEnemy serves BotsSpawn the same
    /// way.
    /// </summary>
    [SerializeField] private List<GameObject> buffPrefabs;
    [SerializeField] private List<GameObject> prefabEnemy= new List<GameObject>();

    [SerializeField] private TextMeshProUGUI waveText;

    [SerializeField] private GameObject enemyContainer;
    [SerializeField] private GameObject buffContainer;

    /// <summary>
    /// Countdown texts that TimerDT shows in the order timerText3, timerText2, timerText1.
    /// </summary>
    [SerializeField] private TextMeshProUGUI timerText1;
    [SerializeField] private TextMeshProUGUI timerText2;
    [SerializeField] private TextMeshProUGUI timerText3;

    [SerializeField] private Button pauseBtn;

    [SerializeField] private GameObject pausePanel;
    [SerializeField] private Button resumeBtn;
    [SerializeField] private Button homeBtn;
    [SerializeField] private Button soundBtn;
    [SerializeField] private Button musicBtn;

    [SerializeField] private TextMeshProUGUI softCurrency;
    [SerializeField] private ZMEndMatchUI endMatch;

    [SerializeField] private PeopleIdleController peopleController;
    /// <summary>
    /// Loaded from ServiceXML. The current wave is waves[currentWaveIndex % waves.Count], so after
    /// the last wave play loops back to the first; for example, index 5 with 3 waves uses waves[2].
    /// </summary>
    private List<ZombieWave> waves;
    private ZombieWave currentWave;

    public static GameOverEvent gameOver;
    public static ZombieDiedEvent zombieDied;

    public int currentWaveIndex;
    /// <summary>
    /// Set in SpawnWave to the number of zombies in all the wave's packs, and lowered once per
    /// ZombieDied call.
    /// </summary>
    public int totalWaveZombies;
    public bool neIsAdWatched;
    public bool neAreCoinsSpend;

    [SerializeField] private GameObject backgroundVictory;
    [SerializeField] private GameObject backgroundEndMatch;
    [SerializeField] private TextMeshProUGUI title0;
    [SerializeField] private TextMeshProUGUI title1;
    [SerializeField] private TextMeshProUGUI title2;

    /// <summary>
    /// The 441 grid positions built by InitBuffPoints; freeBuffPoints is rebuilt from this list on
    /// each SpawnBuff.
    /// </summary>
    private List<Vector3> buffPoints;
    private List<Vector3> freeBuffPoints;
    private Coroutine spawnWave;
    private Coroutine spawnBuffs;

    public CameraController cameraController;
    public ZMCameraController zmCameraController;
    // Start is called before the first frame update
    void Start()
    {
        currentWaveIndex = 0;

        SetSoftCurrency();
        InitBuffPoints();

        waves = ServiceXML.Instance.GetZombieWaves();
        currentWave = waves[currentWaveIndex % waves.Count];
        Time.timeScale = 0;
        waveText.text = (currentWaveIndex + 1).ToString();
        StartCoroutine(RoundStart());
    }
    private void Awake()
    {
        MainRoot.Instance.gameMode = GAMEMODE.ZOMBIE;
    }
    private IEnumerator RoundStart() 
    {
        pauseBtn.gameObject.SetActive(false);
        peopleController.PeopleStart();
        AkSoundEngine.PostEvent("Countdown", this.gameObject);
        // This wait uses real time because Start and Restart set timeScale to 0 first, and a
        // scaled wait would not advance.
        yield return new WaitForSecondsRealtime(0.5f);
        GameManagers.instance.isScrollPlayerController = true;

        // The ball is released, time resumed and the first wave spawned only once the countdown's
        // last text has faded.
        StartCoroutine(TimerDT(() =>
        {
            GameManagers.instance.ball.gameObject.GetComponent<Animator>().enabled = true;
            GameManagers.instance.ball.gameObject.GetComponent<BallController>().StartAnimation();
            GameManagers.instance.ball.AddVelocity(0);
            GameManagers.instance.ball.IsKinematic(false);
            GameManagers.instance.ball.EnableCollider(true);
            GameManagers.instance.IsStartGame = true;
            GameManagers.instance.isMoveBall = true;
            GameManagers.instance.isScrollPlayerController = true;
            cameraController.enabled = true;
            GameManagers.instance.isMoveBall = true;

            BallController.namePlayer = string.Empty;
            Time.timeScale = 1;
            spawnWave = StartCoroutine(SpawnWave());
        }));
    }
    private void InitBuffPoints() 
    {
        buffPoints = new List<Vector3>();
        freeBuffPoints = new List<Vector3>();

        // 9 columns by 49 rows at 1.5-unit spacing cover x from -6 to 6 and y from -36 to 36; for
        // example, i = 2, j = 10 gives (-3, -21, 0).
        for (int i = 0; i < 9; i++) 
        {
            for (int j = 0; j < 49; j++) 
            {
                buffPoints.Add(new Vector3(-6 + 1.5f * i, -36 + 1.5f * j, 0));
            }
        }
        // Points are removed from the free list as buffs spawn; SpawnBuff frees again those whose buff
        // is gone.
        freeBuffPoints.AddRange(buffPoints);
    }
    /// <summary>
    /// These subscriptions are undone in OnDisable, so the static delegates and the currency event
    /// stop calling a disabled manager.
    /// </summary>
    void OnEnable()
    {
        gameOver += GameOver;
        zombieDied += ZombieDied;
        UserConfig.OnSoftCurrencyAmountChanged += SetSoftCurrency;

        pauseBtn.onClick.AddListener(Pause);
        resumeBtn.onClick.AddListener(Resume);
        homeBtn.onClick.AddListener(Home);
        soundBtn.onClick.AddListener(SetEnableSound);
        musicBtn.onClick.AddListener(SetEnableMusic);
    }

    void OnDisable()
    {
        gameOver -= GameOver;
        zombieDied -= ZombieDied;
        UserConfig.OnSoftCurrencyAmountChanged -= SetSoftCurrency;

        pauseBtn.onClick.RemoveAllListeners();
        resumeBtn.onClick.RemoveAllListeners();
        homeBtn.onClick.RemoveAllListeners();
        soundBtn.onClick.RemoveAllListeners();
        musicBtn.onClick.RemoveAllListeners();
    }

    void Update() 
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            HardWare();
        }
    }
    /// <summary>
    /// Escape resumes when paused and pauses when the pause button shows; TimerDT and Pause hide
    /// that button. Once the end-match panel is open, Escape restores time and loads the menu.
    /// </summary>
    private void HardWare()
    {
        // The empty else closes the inner chain so that the last else pairs with this end-match
        // check.
        if (!endMatch.endMatchPanel.activeSelf)
            if (pausePanel.activeSelf) Resume();
            else if (pauseBtn.gameObject.activeSelf) Pause();
            else { }
        else
        {
            Time.timeScale = 1;
            Preloader.Instance.LoadNewScene("Menu");
        }
    }
    /// <summary>
    /// Buff spawning runs alongside. All packs are counted before the first one spawns, so
    /// ZombieDied has the full total from the start.
    /// </summary>
    private IEnumerator SpawnWave() 
    {
        // Спавнить баффы
        spawnBuffs = StartCoroutine(SpawnBuffs());

        totalWaveZombies = 0;

        foreach (var p in currentWave.zombiePacks) 
        {
            // Each child of a pack prefab counts as one zombie; packs of 3 and 5 children give a
            // total of 8.
            totalWaveZombies += ServiceResources.Load<GameObject>("Prefabs/ZombiePacks/" + p.packPrefabName).transform.childCount;
        }

        foreach (var pack in currentWave.zombiePacks) 
        {
            // Each delay counts from the previous pack's spawn in scaled time, so a pause holds
            // it. Packs appear at (0, 33) under enemyContainer.
            yield return new WaitForSeconds(pack.delay);
            Instantiate(ServiceResources.Load<GameObject>("Prefabs/ZombiePacks/" + pack.packPrefabName), new Vector2(0, 33f), Quaternion.identity, enemyContainer.transform);
        }
    }
    // Создать баффы на поле
    private IEnumerator SpawnBuffs() 
    {
        // The count is taken once, before buffContainer starts to fill.
        int buffsToSpawn = currentWave.buffCount - buffContainer.transform.childCount;
        // With buffCount 5 and 2 buffs left on the field, 3 spawn, one every buffCooldown seconds;
        // a count of zero or fewer spawns none.
        for (int i = 0; i < buffsToSpawn; i++) 
        {
            yield return new WaitForSeconds(currentWave.buffCooldown);
            SpawnBuff();
        }
    }
    private void SpawnBuff() 
    {
        // Picks a random grid point that no buff on the field holds and removes it so two buffs
        // never share a spot.
        freeBuffPoints = buffPoints.FindAll(p => !buffContainer.transform.Cast<Transform>().Any(b => b.position.Equals(p)));
        // Integer Random.Range excludes its upper bound, so any index of the list can come up.
        // With all 441 points held, the list is empty and indexing it throws.
        var buffPoint = freeBuffPoints[Random.Range(0, freeBuffPoints.Count)];
        freeBuffPoints.Remove(buffPoint);
        Instantiate(buffPrefabs[Random.Range(0, buffPrefabs.Count)], buffPoint, Quaternion.identity, buffContainer.transform);
    }
    // Создать врагов на поле
    private void BotsSpawn()
    {
        // Integer Random.Range excludes 5, so the enemy appears at an x from -5 to 4 and y 33,
        // with no parent container.
        Instantiate(prefabEnemy[Random.Range(0, prefabEnemy.Count)], new Vector2(Random.Range(-5, 5), 33f), Quaternion.identity);

        
    }
    /// <summary>
    /// StopAllCoroutines ends spawning and any countdown before the title coroutine starts, so that
    /// coroutine is the only one left running.
    /// </summary>
    public void GameOver() 
    {
        GameManagers.instance.IsStartGame = false;
        GameManagers.instance.isMoveBall = false;
        GameManagers.instance.isScrollPlayerController = false;
        GameManagers.instance.ball.StopAnimation();
        GameManagers.instance.ball.StopVelocityBall();
        cameraController.enabled = false;
        Camera.main.transform.DOLocalMoveY(-30f, 1f);
        StopAllCoroutines();
        StartCoroutine(TextAnimation("Failed!!!"));
        peopleController.GameOver();
    }
    /// <summary>
    /// The wave ends when the total reaches zero or when no child of enemyContainer has children
    /// left. The second test can end a wave while packs are still due, because only spawned packs
    /// are checked.
    /// </summary>
    public void ZombieDied() 
    {
        totalWaveZombies--;
        bool isWin = true;

        foreach (Transform z in enemyContainer.transform)
        {
            if (z.childCount > 0) isWin = false;
        }
        if (totalWaveZombies<= 0 || isWin)
        {
            Debug.Log("WaveEnded");
            currentWaveIndex++;
            currentWave = waves[currentWaveIndex % waves.Count];
            waveText.text = (currentWaveIndex + 1).ToString();

            // Leftover packs are destroyed but buffs stay, and the next SpawnBuffs subtracts them
            // from the wave's buffCount.
            foreach (Transform z in enemyContainer.transform)
            {
                Destroy(z.gameObject);
            }
            // The ended wave's packs and buffs still due are dropped before the next wave spawns.
            StopCoroutine(spawnWave);
            StopCoroutine(spawnBuffs);
            spawnWave = StartCoroutine(SpawnWave());
        }
    }
    /// <summary>
    /// Clears the field and reruns the countdown without touching currentWaveIndex, so play goes on
    /// with the same wave, recounted by SpawnWave.
    /// </summary>
    public void RestartAfterAds() 
    {
        foreach (Transform z in enemyContainer.transform)
        {
            Destroy(z.gameObject);
        }
        foreach (Transform b in buffContainer.transform)
        {
            Destroy(b.gameObject);
        }
        StartCoroutine(RoundStart());
    }
    /// <summary>
    /// Repeats Start's setup after clearing the field, so play returns to the first wave.
    /// </summary>
    public void Restart() 
    {
        foreach (Transform z in enemyContainer.transform)
        {
            Destroy(z.gameObject);
        }
        foreach (Transform b in buffContainer.transform)
        {
            Destroy(b.gameObject);
        }

        currentWaveIndex = 0;
        SetSoftCurrency();
        InitBuffPoints();
        waves = ServiceXML.Instance.GetZombieWaves();
        currentWave = waves[currentWaveIndex % waves.Count];
        Time.timeScale = 0;
        waveText.text = (currentWaveIndex + 1).ToString();
        StartCoroutine(RoundStart());
    }
    /// <summary>
    /// Every tween here uses SetUpdate(true) and the waits use real time, so the title plays
    /// whatever timeScale is.
    /// </summary>
    private IEnumerator TextAnimation(string title) 
    {
        backgroundVictory.SetActive(true);
        title0.gameObject.SetActive(true);
        title0.DOColor(new Color32(255, 255, 255, 255), 0.17f).SetUpdate(true);
        title0.text = title;
        title0.transform.DOScale(new Vector3(1.2f, 1.2f, 1f), .17f).SetEase(Ease.OutCubic).OnComplete(() =>
        {
            title0.transform.DOScale(new Vector3(1f, 1f, 1f), .25f).SetEase(Ease.InCubic).SetUpdate(true);
            // title0 settles at alpha 153/255 = 0.6 and title2 at 76/255 ≈ 0.3, while title1 ends
            // opaque.
            title0.DOColor(new Color32(255, 255, 255, 153), .25f).SetUpdate(true);

            title2.gameObject.SetActive(true);
            title2.text = title;
            title2.DOColor(new Color32(255, 255, 255, 255), 0.16f).SetUpdate(true);
            title2.transform.DOScale(new Vector3(1.2f, 1.2f, 1f), .16f).SetEase(Ease.OutCubic).OnComplete(() =>
            {
                title2.transform.DOScale(new Vector3(1f, 1f, 1f), .25f).SetEase(Ease.InCubic).SetUpdate(true);
                title2.DOColor(new Color32(255, 255, 255, 76), .25f).SetUpdate(true);
            }).SetUpdate(true);
        }).SetUpdate(true);
        // title2 started after title0's 0.17 s pop, and title1 starts after 0.33 s, so the copies
        // appear in the order 0, 2, 1.
        yield return new WaitForSecondsRealtime(.33f);
        title1.gameObject.SetActive(true);
        title1.text = title;
        title1.DOColor(new Color32(255, 255, 255, 255), 0.17f).SetUpdate(true);
        title1.transform.DOScale(new Vector3(1.2f, 1.2f, 1f), .17f).SetEase(Ease.OutCubic).OnComplete(() =>
        {
            title1.transform.DOScale(new Vector3(1f, 1f, 1f), .25f).SetEase(Ease.InCubic).SetUpdate(true);
            title1.DOColor(new Color32(255, 255, 255, 255), .25f).SetUpdate(true);
        }).SetUpdate(true);

        yield return new WaitForSecondsRealtime(2f);

        // Resetting to half scale and full transparency makes the next call's pop start from the
        // same state.
        title0.transform.localScale = new Vector2(0.5f, 0.5f);
        title1.transform.localScale = new Vector2(0.5f, 0.5f);
        title2.transform.localScale = new Vector2(0.5f, 0.5f);

        title0.color =  new Color(1, 1, 1, 0);
        title1.color = new Color(1, 1, 1, 0);
        title2.color = new Color(1, 1, 1, 0);


        backgroundVictory.SetActive(false);

        softCurrency.transform.parent.gameObject.SetActive(true);
        endMatch.OpenEndMatch();
    }
    private void Pause()
    {
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
        pausePanel.SetActive(true);
        // Hiding the pause button stops Escape from pausing again; TimerDT shows it once Resume's
        // countdown ends.
        pauseBtn.gameObject.SetActive(false);
        Time.timeScale = 0;
    }
    private void Resume()
    {
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
        pausePanel.SetActive(false);

        StartCoroutine(ResumeGame());
    }
    /// <summary>
    /// timeScale stays 0 through the half-second wait and the countdown, and returns to 1 only in
    /// TimerDT's callback.
    /// </summary>
    private IEnumerator ResumeGame() 
    {
        AkSoundEngine.PostEvent("Countdown", this.gameObject);
        yield return new WaitForSecondsRealtime(.5f);
        StartCoroutine(TimerDT(() =>
        {
            Time.timeScale = 1;
        }));
    }
    /// <summary>
    /// Each text scales up from 0.5 and fades in over 0.17 s, holds 0.25 s, then fades out over
    /// 0.08 s. The texts start 0.46 s and 0.37 s apart, so the callback on the last fade comes
    /// about 1.33 s after the start. It hides all three, shows the pause button and runs action.
    /// </summary>
    private IEnumerator TimerDT(Action action) 
    {
        pauseBtn.gameObject.SetActive(false);
        timerText3.gameObject.SetActive(true);
        timerText3.transform.localScale = Vector3.one * 0.5f;
        timerText3.alpha = 0;
        // The sequences run on unscaled time because timeScale is 0 during both the round-start
        // and resume countdowns.
        Sequence seq3Scale = DOTween.Sequence().SetUpdate(true);
        seq3Scale.Append(timerText3.transform.DOScale(1.2f, .25f)).SetEase(Ease.OutCubic);
        seq3Scale.Append(timerText3.transform.DOScale(1f, .25f)).SetEase(Ease.InCubic);
        Sequence seq3Alpha = DOTween.Sequence().SetUpdate(true);
        seq3Alpha.Append(timerText3.DOFade(1, .17f));
        seq3Alpha.AppendInterval(.25f);
        seq3Alpha.Append(timerText3.DOFade(0, .08f));

        yield return new WaitForSecondsRealtime(.46f);

        timerText2.gameObject.SetActive(true);
        timerText2.transform.localScale = Vector3.one * 0.5f;
        timerText2.alpha = 0;
        Sequence seq2Scale = DOTween.Sequence().SetUpdate(true);
        seq2Scale.Append(timerText2.transform.DOScale(1.2f, .25f)).SetEase(Ease.OutCubic);
        seq2Scale.Append(timerText2.transform.DOScale(1f, .25f)).SetEase(Ease.InCubic);
        Sequence seq2Alpha = DOTween.Sequence().SetUpdate(true);
        seq2Alpha.Append(timerText2.DOFade(1, .17f));
        seq2Alpha.AppendInterval(.25f);
        seq2Alpha.Append(timerText2.DOFade(0, .08f));

        yield return new WaitForSecondsRealtime(.37f);

        timerText1.gameObject.SetActive(true);
        timerText1.transform.localScale = Vector3.one * 0.5f;
        timerText1.alpha = 0;
        Sequence seqScale = DOTween.Sequence().SetUpdate(true);
        seqScale.Append(timerText1.transform.DOScale(1.2f, .25f)).SetEase(Ease.OutCubic);
        seqScale.Append(timerText1.transform.DOScale(1f, .25f)).SetEase(Ease.InCubic);
        Sequence seqAlpha = DOTween.Sequence().SetUpdate(true);
        seqAlpha.Append(timerText1.DOFade(1, .17f));
        seqAlpha.AppendInterval( .25f);
        seqAlpha.Append(timerText1.DOFade(0, .08f)).AppendCallback(()=>
        {
            timerText1.gameObject.SetActive(false);
            timerText2.gameObject.SetActive(false);
            timerText3.gameObject.SetActive(false);
            pauseBtn.gameObject.SetActive(true);
            action?.Invoke();
        });
    }
    /// <summary>
    /// Time is restored before leaving because Pause leaves timeScale at 0.
    /// </summary>
    private void Home()
    {
        Time.timeScale = 1;
        Preloader.Instance.LoadNewScene("Menu");
    }
    /// <summary>
    /// Flips the stored flag, then shows the button at full alpha and posts PlaySFX, or at half
    /// alpha and posts StopSFX; SetEnableMusic does the same for music.
    /// </summary>
    private void SetEnableSound() 
    {
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
        MainRoot.Instance.userConfig.isSound = !MainRoot.Instance.userConfig.isSound;
        if (MainRoot.Instance.userConfig.isSound)
        {
            soundBtn.GetComponent<Image>().color = new Color(1, 1, 1, 1);
            AkSoundEngine.PostEvent("PlaySFX", this.gameObject);
        }
        else
        {
            soundBtn.GetComponent<Image>().color = new Color(1, 1, 1, 0.5f);
            AkSoundEngine.PostEvent("StopSFX", this.gameObject);
        }
        Debug.Log("SOUND " + MainRoot.Instance.userConfig.isSound);
    }
    private void SetEnableMusic() 
    {
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
        MainRoot.Instance.userConfig.isMusic = !MainRoot.Instance.userConfig.isMusic;
        if (MainRoot.Instance.userConfig.isMusic)
        {
            musicBtn.GetComponent<Image>().color = new Color(1, 1, 1, 1);
            AkSoundEngine.PostEvent("PlayMusic", this.gameObject);
        }
        else
        {
            musicBtn.GetComponent<Image>().color = new Color(1, 1, 1, 0.5f);
            AkSoundEngine.PostEvent("StopMusic", this.gameObject);
        }
        Debug.Log("MUSIC " + MainRoot.Instance.userConfig.isMusic);
    }
    private void SetSoftCurrency()
    {
        softCurrency.text = MainRoot.Instance.userConfig.softCurrency.ToString();
    }
}

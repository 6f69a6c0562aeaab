/*
 * Runs one scene's game flow as a MonoBehaviour singleton: it restores sound settings, switches UI
 * between free and full versions, and answers UI button callbacks. Scene changes take two steps. A
 * handler sets changeSceneState and calls ChangeScene, which starts the screen fade-out; Update
 * then waits for screenFade.isEndingIsOver before it loads the target and resets the state to
 * NONE, so only one transition can be pending at a time. Pausing sets Time.timeScale to 0, and
 * resuming or changing scene puts it back to 1. Banners and interstitials go through
 * MGWaterGlobal.instance.admob and are shown only in the free version, and livesManager is checked
 * before any level is started.
 */
using UnityEngine;
using System.Collections.Generic;

public class MGWaterGame : MonoBehaviour 
{
    private static MGWaterGame _instance = null;
    /// <summary>
    /// Lazy accessor: it first looks for an existing component in the scene, and only if none
    /// exists does it create a new container object. That container is not marked
    /// DontDestroyOnLoad, and a newly added component has none of its inspector references set.
    /// </summary>
    public static MGWaterGame Instance
    {
        get
        {
            // Unity's overloaded bool conversion is used here, so a destroyed instance also counts
            // as missing and triggers a new lookup.
            if (!_instance)
            {
                // check if an WaterGame is already available in the scene graph
                _instance = FindObjectOfType(typeof(MGWaterGame)) as MGWaterGame;

                // nope, create a new one
                if (!_instance)
                {
                    GameObject obj = new GameObject();
                    obj.name = "MGWaterGameContainer";
                    _instance = obj.AddComponent(typeof(MGWaterGame)) as MGWaterGame;
                }
            }

            return _instance;
        }
    }

    public string gameTypeName;

    public string STAR_RANKING ="ss3d_star";

    private bool onBGM = true;
    private bool onSE = true;

    /// <summary>
    /// Countdowns in seconds for the ambient sounds. The first wave plays after 6 s and the first
    /// bird after 4 s; Update then re-rolls each timer to a random range after it fires.
    /// </summary>
    private float randWaveSoundTime = 6.0f;
    private float randBirdSoundTime = 4.0f;

    /// <summary>
    /// Pending scene transition. NONE means nothing is queued, and every handler queues a new state
    /// only while it is NONE, so repeated button presses during a fade are ignored.
    /// </summary>
    private enum ChangeSceneState
    {
        CHANGE_SCENE_NONE,
        CHANGE_SCENE_RESTART,
        CHANGE_SCENE_NEXT,
        CHANGE_SCENE_MAIN,
        CHANGE_SCENE_SELECT_LEVEL
    };

    public enum GameType
    {
        WaterGame_Adventure,
        WaterGame_Slide,
        WaterGame_River,
        WaterGame_MainMenu
    };

    
    public MGLevelManager levelManager;
    public GameObject JoystickObject;
    // Joystick


    public CNJoystick JoystickLeft;
    public CNJoystick JoystickRight;
    public CNJoystick JoystickLeftIPad;
    public CNJoystick JoystickRightIPad;
    

    private bool showResult = false;
    /// <summary>
    /// Stars collected in the current run, shown as "n / 3". StartGame resets it.
    /// </summary>
    public int gatheringStarNumber = 0;

    // ChapterIndex
    private int chapterIndex = 0;

    //GamaUI
    public tk2dUIExtDemoWindowGame GameUI = null;
    public tk2dUIExtDemoWindowCompleted ResultUI = null;
    public GameObject NextLevelButton = null;
    public GameObject unlockFullButton = null;

    public ExaGames.Common.LivesManager livesManager;


    public MGScreenFade screenFade = null;
    public GameObject starUI = null;
    public GameObject failedUI = null;

    public GameObject unlockFullDialog = null;
    public GameObject adventureLocked;
    public GameObject riverLocked;

    public GameObject unlockLifeDialog = null;

    public bool isMainScene;
    public bool isShowAd;

    //Toggle
    public tk2dUIToggleButton toggleBGMButton;
    public tk2dUIToggleButton toggleSEButton;

    public GameObject[] freeVersionMenus;
    public GameObject[] stageLocks;

    public tk2dTextMesh starTextMain;
    public tk2dTextMesh starTextGame;


    private float startBGMVolume;

    //Sound
    public MGSound soundSE;
    public int starCount = 0;

    public GameObject rootUI;
    private Texture2D promotionTex2D;

    private ChangeSceneState changeSceneState = ChangeSceneState.CHANGE_SCENE_NONE;
    /// <summary>
    /// Level number that Update passes to levelManager.LoadLevel once a SELECT_LEVEL fade has
    /// finished.
    /// </summary>
    private int selectSceneNumber = 1;

    /// <summary>
    /// Guards StopGame and ResumeGame so that each runs only once per pause or resume.
    /// </summary>
    private bool pauseGame = false;

    void OnDestroy() {}
    void Awake()
    {

        // Reading MGWaterGlobal.instance creates the global object on first access, together with
        // its ad and shop components, before Start runs.
        bool isFull = MGWaterGlobal.instance.isFullVersion;
        
    }

    void Start() 
    {
        // if not FullVersion, admoob.
        if(!IsFullVersion()) {
            MGWaterGlobal.instance.admob.HideBanner();
        }

        // The profile must be registered and selected before the reads below. A missing key
        // defaults to true, so sound starts enabled.
        MadLevelManager.MadLevelProfile.RegisterProfile("WaterGameGlobal"); 
        MadLevelManager.MadLevelProfile.profile = "WaterGameGlobal";



        onBGM = MadLevelManager.MadLevelProfile.GetProfileBoolean("BGMOn",true);
        onSE = MadLevelManager.MadLevelProfile.GetProfileBoolean("SEOn",true);
        
        // Both toggle buttons are synced whenever the BGM toggle is assigned.
        if(toggleBGMButton) {
            toggleBGMButton.IsOn = onBGM;
            toggleSEButton.IsOn = onSE;
        }

        UpdateVolume();

        // ShowAdmob starts at 0 on the first run; contentWillDisplayEvent later sets it to 1.
        if(!PlayerPrefs.HasKey("ShowAdmob"))
        {
            PlayerPrefs.SetInt("ShowAdmob", 0);
        }
        else
        {
        }

        // Rating counters: ShowResultUI lowers RateShowCount by one per result screen while
        // RateDone is 0, and RateButton sets RateDone to 1.
        if(!PlayerPrefs.HasKey("RateDone"))
        {
            PlayerPrefs.SetInt("RateDone", 0);
            PlayerPrefs.SetInt("RateShowCount", 10);
        }

        

        // In the main scene the banner is requested and shown at once. Other scenes only request
        // it, and it appears later on pause, death or level clear.
        if(isMainScene) {
                
            if (!IsFullVersion()) {
                MGWaterGlobal.instance.admob.RequestBanner(true);
                MGWaterGlobal.instance.admob.ShowBanner();
            }
        }else {

            if (!IsFullVersion()) {
                MGWaterGlobal.instance.admob.RequestBanner(false);
            }
        }

        if(!IsFullVersion()) {
        }

        pauseGame = false;
        
        // If the in-app purchase data was already loaded, raising this flag makes the next Update
        // reapply the full-version UI.
        if(MGWaterGlobal.instance.isIAPLoadComplete) { 
            MGWaterGlobal.instance.isFullVersionUpdated = true;
        }

        starCount = levelManager.ReloadStarCount();
        UpdateForFullVersion();

        if(starTextMain) {
            starTextMain.text = starCount.ToString() + "/219";
        }
        if(starTextGame) {
            starTextGame.text = gatheringStarNumber.ToString() + " / 3"; 
        }


        if(!isMainScene) {
            // Of the two joystick pairs, one is switched off: the standard pair on devices whose
            // model string contains "iPad", and the iPad pair everywhere else.
            if(UnityEngine.SystemInfo.deviceModel.Contains("iPad")) {
                Instance.JoystickLeft.gameObject.SetActive (false);
                Instance.JoystickRight.gameObject.SetActive (false);
            }else {
                Instance.JoystickLeftIPad.gameObject.SetActive (false);
                Instance.JoystickRightIPad.gameObject.SetActive (false);
            }
        }
    }

    /// <summary>
    /// Only the "main_menu" placement is recorded; any other placement ID is ignored.
    /// </summary>
    void contentWillDisplayEvent(string placementID)
    {
        if(placementID == "main_menu") {

            PlayerPrefs.SetInt("ShowAdmob", 1);
        }
    }

    /// <summary>
    /// The music source ignores the listener volume, so muting sound effects through
    /// AudioListener.volume leaves the music audible. Music plays at 0.5 when enabled and 0 when
    /// disabled.
    /// </summary>
    void UpdateVolume() {
        AudioSource adventureBGM = MGSoundGlobal.Instance.GetComponent<AudioSource>();
        if(adventureBGM) {
            adventureBGM.ignoreListenerVolume = true;
            if(onBGM) {
                adventureBGM.volume = 0.5f;
            }else {
                adventureBGM.volume = 0.0f;
            }
        }

        if(onSE) {
            AudioListener.volume = 1.0f;
        } else {
            AudioListener.volume = 0.0f;
        }

    }

    // Game Update
    void Update() 
    {

        // The full-version refresh repeats every frame while the flag is set. The flag is cleared
        // only once the screen fade is no longer starting, so the refresh keeps running during a
        // fade-in.
        if(MGWaterGlobal.instance.isFullVersionUpdated) {
            UpdateForFullVersion();

            if(!screenFade.sceneStarting) {
                if(IsFullVersion()) {
                    MGWaterGlobal.instance.admob.HideBanner();
                }else if(isMainScene && !IsFullVersion()) {
                }

                MGWaterGlobal.instance.isFullVersionUpdated = false;
            }
        }

        if(isMainScene && !IsFullVersion() && !isShowAd) {
            isShowAd = true;
        }

        // Performs the queued transition once the fade-out has ended. Resetting the state to NONE
        // makes the load happen only once and lets new transitions be queued.
        if(screenFade.isEndingIsOver) {
            switch(changeSceneState) {
            case ChangeSceneState.CHANGE_SCENE_MAIN:
                MadLevelManager.MadLevel.LoadFirst();
                changeSceneState = ChangeSceneState.CHANGE_SCENE_NONE;
                break;
            case ChangeSceneState.CHANGE_SCENE_NEXT:
                MadLevelManager.MadLevel.LoadNextInGroup();
                changeSceneState = ChangeSceneState.CHANGE_SCENE_NONE;
                break;
            case ChangeSceneState.CHANGE_SCENE_RESTART:
                MadLevelManager.MadLevel.ReloadCurrent();
                changeSceneState = ChangeSceneState.CHANGE_SCENE_NONE;
                break;
            case ChangeSceneState.CHANGE_SCENE_SELECT_LEVEL:
                levelManager.LoadLevel(gameTypeName, selectSceneNumber); 
                changeSceneState = ChangeSceneState.CHANGE_SCENE_NONE;
                break;
            }
        }

        if(isMainScene) {
            // Ambient sounds play only in the main scene, but both timers count down in every
            // scene. For example, the first wave sound plays at about 6 s, and each later one
            // comes a random 6 to 15 s after the one before.
            if(randWaveSoundTime < 0.0f) {
                randWaveSoundTime = Random.Range( 6.0f, 15.0f);
                soundSE.GetSE("Wave").Play();
            }

            if(randBirdSoundTime < 0.0f) {
                randBirdSoundTime = Random.Range( 6.0f, 13.0f);
                soundSE.GetSE("Bird").Play();
            }
        }

        // While the game is paused, Time.deltaTime is 0, so these timers stop as well.
        randWaveSoundTime -= Time.deltaTime;
        randBirdSoundTime -= Time.deltaTime;
     
        // Lock overlays are hidden once the game is the full version or the mode was unlocked by
        // an ad reward; nothing here shows them again.
        if(IsFullVersion() || MGWaterGlobal.instance.isAdventureUnlocked) {
           if(adventureLocked) {
                adventureLocked.SetActive(false);
           }
        }

        if(IsFullVersion() || MGWaterGlobal.instance.isRiverUnlocked) {
           if(riverLocked) {
                riverLocked.SetActive(false);
           }
        }
    }

    public bool IsFullVersion() {
        return (MGWaterGlobal.instance.isFullVersion);
    }

    /// <summary>
    /// In the full version this hides the free-version menus and refills all lives. It also adjusts
    /// the result-screen buttons, but only to show the next button or hide the unlock button, never
    /// the reverse.
    /// </summary>
    protected void UpdateForFullVersion()
    {
        if (IsFullVersion())
        {
            for (int i = 0; i < freeVersionMenus.GetLength (0); ++i)
            {
                freeVersionMenus [i].SetActive (false);
            }

            livesManager.FillLives ();
        }   

        // Stage locks are hidden on every call, whichever version is running.
        for (int i = 0; i < stageLocks.GetLength (0); ++i)
        {
            stageLocks [i].SetActive (false);
        }

        if (NextLevelButton && levelManager.CanGoNextLevel ())
        {
            NextLevelButton.SetActive (true);
        }

        if (unlockFullButton && levelManager.CanGoNextLevel ())
        {
            unlockFullButton.SetActive (false);
        }




    }

    // Start button is pressed on the windows menu
    public void OnPlayButton() {
        tk2dUIExtNavigationManager.Instance.Navigate("WindowMenu", null,
            tk2dUIExtNavigationManager.SlideDirection.Left,
            tk2dUIExtNavigationManager.SlideDirection.Right
            );

    }

    /// <summary>
    /// The level group is switched only while no transition is pending; the page and lock update
    /// runs in either case.
    /// </summary>
    public void OnLevelButton(string TypeName) {

        {
            if (changeSceneState == ChangeSceneState.CHANGE_SCENE_NONE) {
                gameTypeName = TypeName;
                levelManager.ReloadLevels();
                levelManager.SetCurrentWindow(TypeName);
            }

            OnLevelPageChanged();
        }

        
    }

    /// <summary>
    /// Always starts level 1 of the group currently held in gameTypeName.
    /// </summary>
    public void OnChapterLevel()
    {
        selectSceneNumber = 1;
        LoadLevel(gameTypeName, selectSceneNumber);    
    }

    /// <summary>
    /// Stores the group name for later loads, for example chapter 2 gives "Chapter2".
    /// </summary>
    public void OnNewLevelChapter(int chapterNum)
    {

        levelManager.LoadNewLevelUI(chapterNum);
        gameTypeName = "Chapter"+ chapterNum.ToString();
        chapterIndex = chapterNum;

    }

    /// <summary>
    /// Lock overlays are shown on every pager page except the first (page 0).
    /// </summary>
    public void OnLevelPageChanged() {

        bool isLock = true;

        if(levelManager.GetCurrentWindow().pager.GetCurrentPage() == 0) {
            isLock = false;

        } 
        
        for (int i = 0; i < stageLocks.GetLength (0); ++i)
        {
            stageLocks [i].SetActive(isLock);
        }

        UpdateForFullVersion();
    }

    /// <summary>
    /// The popup closes only if an ad actually started; this path grants no reward itself.
    /// </summary>
    public void RequestUnlockAd() {
        if(MGWaterGlobal.instance.ShowVideoInterstitial()) {
            Instance.ClosePopup();
        }
    }
    
    /// <summary>
    /// Limited by the cooldown in CanRewardLife. unlockType is set before the ad so that
    /// SuccessReward grants a life when the ad reports completion.
    /// </summary>
    public void RequestLifeAd() {
        if(!MGWaterGlobal.instance.CanRewardLife()) {
            return;
        }
        MGWaterGlobal.instance.unlockType = "Life";
        if(MGWaterGlobal.instance.ShowRewardVideo()) {
            Instance.ClosePopup();
        }
    }

    /// <summary>
    /// Inside a game scene with no result screen showing, the game is paused first. tk2d input
    /// stays disabled until ClosePopup turns it back on.
    /// </summary>
    public void ShowLifeDialog() {
        if(!isMainScene && !showResult) {
            StopGame();
        }

        unlockLifeDialog.SetActive(true);
        tk2dUIManager.Instance.InputEnabled = false;
    }


    public void OnRanking()
    {
    }
    
    public void OnFacebook()
    {

    }
    public void OnTwitter()
    {
    }

    public void OnShareSNS()
    {
    }

    public void OnMoreGames()
    {
        Application.OpenURL("http://links.example/more-games");
    }

    public void OnFullVersion() {
        Handheld.StartActivityIndicator();
        MGWaterGlobal.instance.buyItem("southsurfer3dfull");
    }
    public void OnRestoreItems() {

        MGWaterGlobal.instance.RestorePurchasedItems();
    }

    public void EndPurchase() {
    }

    /// <summary>
    /// The profile is selected again before writing so the setting is stored in the shared profile.
    /// ToggleSE follows the same order.
    /// </summary>
    public void ToggleBGM() {
        onBGM = toggleBGMButton.IsOn;

        MadLevelManager.MadLevelProfile.profile = "WaterGameGlobal";

        MadLevelManager.MadLevelProfile.SetProfileBoolean("BGMOn",onBGM);

        UpdateVolume();
    }

    public void ToggleSE() {
        onSE = toggleSEButton.IsOn;

        MadLevelManager.MadLevelProfile.profile = "WaterGameGlobal";

        MadLevelManager.MadLevelProfile.SetProfileBoolean("SEOn",onSE);

        UpdateVolume();
    }

    public bool GetBGMOn() {

        return onBGM;
    }

    public bool GetSEOn() {
        return onSE;
    }

    /// <summary>
    /// Resets the run state for a new attempt and turns the joystick back on.
    /// </summary>
    public void StartGame() {
        showResult = false;
        gatheringStarNumber = 0;
        JoystickObject.SetActive(true);
    }
    public void EatStar() {
        gatheringStarNumber ++;
        if(starTextGame) {
            starTextGame.text = gatheringStarNumber.ToString() + " / 3"; 
        }
    }

    /// <summary>
    /// Counts the clearing star as well, then records the level with the total. For example, two
    /// stars eaten plus the clear star calls ClearCurrentLevel(3).
    /// </summary>
    public void EatClearStar() {
        gatheringStarNumber ++;
        if(starTextGame) {
            starTextGame.text = gatheringStarNumber.ToString() + " / 3"; 
        }

        // The level is recorded before ReloadStarCount below, so the main counter already includes
        // this clear.
        levelManager.ClearCurrentLevel(gatheringStarNumber);

        starUI.SetActive(true);
        failedUI.SetActive(false);

        soundSE.GetSE("Crowd").Play();

        if(!IsFullVersion()) {
            MGWaterGlobal.instance.admob.ShowBanner();

        }

        // reload star
        starCount = levelManager.ReloadStarCount();
        if(starTextMain) {
            starTextMain.text = starCount.ToString() + "/219";
        }
    }

    /// <summary>
    /// Opens the store window on tab 1 and hides all stage locks.
    /// </summary>
    public void StoreOpen()
    {

       
        // set unlock page
        Dictionary<string, object> navigationArgs = new Dictionary<string, object>() { 
 
           {tk2dUIExtDemoWindowStore.NavigationArgKeyTab, 1 }, 
      };

        tk2dUIExtNavigationManager.Instance.Navigate("WindowStore", navigationArgs,
            tk2dUIExtNavigationManager.SlideDirection.Left,
            tk2dUIExtNavigationManager.SlideDirection.Right
            );
        

        for (int i = 0; i < stageLocks.GetLength (0); ++i)
        {
            stageLocks [i].SetActive (false);
        }


    }

    /// <summary>
    /// Freezes the game with timeScale 0, hides the joystick and shows the banner in the free
    /// version.
    /// </summary>
    public void StopGame() {
        if(pauseGame) {
            return;
        }

        tk2dUIExtNavigationManager.Instance.Navigate("WindowPaused", null,
            tk2dUIExtNavigationManager.SlideDirection.Left,
            tk2dUIExtNavigationManager.SlideDirection.Right
            );

        Time.timeScale = 0.0f;
        JoystickObject.SetActive(false);

        if(!IsFullVersion()) {
            MGWaterGlobal.instance.admob.ShowBanner();
        }
        
        pauseGame = true;
    }


    /// <summary>
    /// Reverses StopGame: restores timeScale, re-enables the joystick and hides the banner again.
    /// </summary>
    public void ResumeGame() {
        if(!pauseGame) {
            return;
        }

        Time.timeScale = 1.0f;
        JoystickObject.SetActive(true);

        if(!IsFullVersion()) {
            MGWaterGlobal.instance.admob.HideBanner();
        }

        pauseGame = false;

    }

    public void GameClear() {
        ShowResultUI();

        soundSE.GetSE("Clear").Play();

            
        if(!IsFullVersion()) {
        }
    }

    /// <summary>
    /// Lives are used up only in the free version; full-version deaths cost nothing.
    /// </summary>
    public void OnDead() {
        JoystickObject.SetActive(false);

        if(!IsFullVersion()) {
            MGWaterGlobal.instance.admob.ShowBanner();
        }


        if(!IsFullVersion()) {
            livesManager.ConsumeLife();
        }
    }

    /// <summary>
    /// The sound plays only when GetSE returns a live object. The failed panel replaces the star
    /// panel that ShowResultUI leaves in place.
    /// </summary>
    public void GameOver() {
        ShowResultUI();
        
        if (soundSE.GetSE("GameOver")) {
            soundSE.GetSE("GameOver").Play();
        }

        starUI.SetActive(false);
        failedUI.SetActive(true);
    }

    /// <summary>
    /// Runs once per attempt because of the showResult guard, which StartGame resets. The unlock
    /// button wins when levelManager.NeedToUnlock(true) is true; otherwise the next button follows
    /// CanGoNextLevel.
    /// </summary>
    private void ShowResultUI() {

        if (!showResult) {
                // Mediation
            if(!IsFullVersion()) {
                MGWaterGlobal.instance.admob.ShowInterstitial();
            }
            

            tk2dUIExtNavigationManager.Instance.Navigate("WindowCompleted", null,
                tk2dUIExtNavigationManager.SlideDirection.Left,
                tk2dUIExtNavigationManager.SlideDirection.Right
                );

            showResult = true;
            JoystickObject.SetActive(false);

            unlockFullButton.SetActive(false);
            if(levelManager.NeedToUnlock(true)) {
                NextLevelButton.SetActive(false);
                unlockFullButton.SetActive(true);
            }else {

                if(!levelManager.CanGoNextLevel()) {
                    NextLevelButton.SetActive(false);
                }else {
                    NextLevelButton.SetActive(true);
                }
            }

            // Rate
            if(PlayerPrefs.GetInt("RateDone") == 0)
            {
                // Counts down from the initial 10, so the tenth result screen brings it to 0. It
                // goes on below zero after that.
                int showRate = PlayerPrefs.GetInt("RateShowCount") - 1;
                PlayerPrefs.SetInt("RateShowCount", showRate);
                
                if(showRate == 0)
                { 
                }
            }



              
        }
    }

    public void RateButton()
    {

        PlayerPrefs.SetInt("RateDone", 1);
        Application.OpenURL("http://links.example/rate");
    }


    // When clear game, MainMenu
    public void GotoMainMenu() {
        // Time.timeScale carries across scene loads, so a paused game (timeScale 0) would
        // otherwise stay frozen in the next scene.
        Time.timeScale = 1.0f;
        if(changeSceneState == ChangeSceneState.CHANGE_SCENE_NONE) {
            changeSceneState = ChangeSceneState.CHANGE_SCENE_MAIN;
            ChangeScene();
        }
    }

    public void RestartLevel() {
        // With no lives left, the life dialog opens instead. Because this check comes before the
        // timeScale reset, a paused game stays paused behind the dialog.
        if(livesManager.Lives <= 0) {

            ShowLifeDialog();

            return;
        }
 		
        Time.timeScale = 1.0f;

        if(changeSceneState == ChangeSceneState.CHANGE_SCENE_NONE) {
            changeSceneState = ChangeSceneState.CHANGE_SCENE_RESTART;
            ChangeScene();
        }
    }

    public void NextLevel() {
        if(livesManager.Lives <= 0) {

            ShowLifeDialog();

            return;
        }
		
		
        // At the end of the group, the player goes back to the main menu. Otherwise the next level
        // loads only if levelManager allows it.
        if(!MadLevelManager.MadLevel.HasNextInGroup()) {
            if(changeSceneState == ChangeSceneState.CHANGE_SCENE_NONE) {
                changeSceneState = ChangeSceneState.CHANGE_SCENE_MAIN;
                ChangeScene();
            }
        }else if(levelManager.CanGoNextLevel() && changeSceneState == ChangeSceneState.CHANGE_SCENE_NONE) {
            changeSceneState = ChangeSceneState.CHANGE_SCENE_NEXT;
            ChangeScene();
        }

    }

    // Level Play
    public void LoadLevel(string groupName, int levelNumber) 
    {
        // No lives left opens the life dialog, and the level is not queued.
        if(livesManager.Lives <= 0) {

            ShowLifeDialog();

            return;
        }

        if(changeSceneState == ChangeSceneState.CHANGE_SCENE_NONE) {
            selectSceneNumber = levelNumber;
            changeSceneState = ChangeSceneState.CHANGE_SCENE_SELECT_LEVEL;
            ChangeScene();
        }
    }

    public void AddLife() {
        livesManager.GiveOneLife ();
    } 
    /// <summary>
    /// Hides the banner, starts the screen fade-out and a 2-second sound fade. The actual load
    /// happens later in Update.
    /// </summary>
    private void ChangeScene() {

        if(!IsFullVersion()) {
            MGWaterGlobal.instance.admob.HideBanner();
        }

        screenFade.EndScene();
        soundSE.FadeAllSound(2.0f);

    }

    /// <summary>
    /// Closes whichever dialogs are assigned and re-enables the tk2d input that ShowLifeDialog
    /// turned off.
    /// </summary>
    public void ClosePopup() {
        if(unlockFullDialog) {
            unlockFullDialog.SetActive(false);
        }

        if(unlockLifeDialog) {
            unlockLifeDialog.SetActive(false);
        }


        tk2dUIManager.Instance.InputEnabled = true;
    }

    /// <summary>
    /// The ad event callbacks from here on only log the event.
    /// </summary>
    public void onBannerLoaded()
    {
        Debug.Log("Banner loaded");
    }

    public void onBannerFailedToLoad()
    {
        Debug.Log("Banner failed");
    }

    public void onBannerShown()
    {
        Debug.Log("Banner opened");
    }

    public void onBannerClicked()
    {
        Debug.Log("banner clicked");
    }

    public void onInterstitialLoaded()
    {
        Debug.Log("Interstitial loaded");
    }

    public void onInterstitialFailedToLoad()
    {
        Debug.Log("Interstitial failed");
    }

    public void onInterstitialShown()
    {
        Debug.Log("Interstitial opened");
    }

    public void onInterstitialClicked()
    {
        Debug.Log("Interstitial clicked");
    }

    public void onInterstitialClosed()
    {
        Debug.Log("Interstitial closed");
    }


    public void onSkippableVideoLoaded()
    {
        Debug.Log("Skippable Video loaded");
    }
    
    public void onSkippableVideoFailedToLoad()
    {
        Debug.Log("Skippable Video failed");
    }
    
    public void onSkippableVideoShown()
    {
        Debug.Log("Skippable Video opened");
    }
    
    public void onSkippableVideoClosed()
    {
        Debug.Log("Skippable Video closed");
    }
    
    public void onSkippableVideoFinished()
    {
        Debug.Log("Skippable Video finished");
    }
    
    public void onNonSkippableVideoLoaded()
    {
        Debug.Log("NonSkippable Video loaded");
    }
    
    public void onNonSkippableVideoFailedToLoad()
    {
        Debug.Log("NonSkippable Video failed");
    }
    
    public void onNonSkippableVideoShown()
    {
        Debug.Log("NonSkippable Video opened");
    }
    
    public void onNonSkippableVideoClosed()
    {
        Debug.Log("NonSkippable Video closed");
    }
    
    public void onNonSkippableVideoFinished()
    {
        Debug.Log("NonSkippable Video finished");
    }
    
    public void onRewardedVideoLoaded()
    {
        Debug.Log("Rewarded Video loaded");
    }
    
    public void onRewardedVideoFailedToLoad()
    {
        Debug.Log("Rewarded Video failed");
    }
    
    public void onRewardedVideoShown()
    {
        Debug.Log("Rewarded Video opened");
    }
    
    public void onRewardedVideoClosed()
    {
        Debug.Log("Rewarded Video closed");
    }
    
    public void onRewardedVideoFinished(int amount, string name)
    {
        Debug.Log("Rewarded Video Reward: " + amount + " " + name);
    }



    // Ad Settings
    public string androidAppToken   = "YOUR_ANDROID_APP_TOKEN";
    public string androidAppSecret  = "YOUR_ANDROID_APP_SECRET";

    public string iosAppToken       = "YOUR_IOS_APP_TOKEN";
    public string iosAppSecret      = "YOUR_IOS_APP_SECRET";
}

/*
 * Runs one level of the driving game. Start reads the LevelID preference to pick a time limit and
 * a speed-bump target. Update counts the timer down and watches the bump count, which trigger
 * objects raise through the static instance. Whichever comes first, running out of time or
 * reaching the target, ends the mission. Completion goes through a rate panel whose buttons call
 * onMissionEnd, while failure calls it directly. onMissionEnd shows the result panel, banks cash
 * and advances progress. Button handlers cover pause, retry, next level and steering mode, and
 * AdMob wrapper calls handle the banner and interstitial ads.
 */
using Random = UnityEngine.Random;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;
public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in initAdmob from Start; ShowInterstitial and OnDestroy use it, so both rely on
    /// Start having run first.
    /// </summary>
    private admob.Admob ad;
    public string AdMobId;
    public string InterstitialId;
    /// <summary>
    /// Set when ShowInterstitial asks for an ad and cleared when an ad closes, so
    /// onInterstitialEvent only shows ads that a ShowInterstitial call requested.
    /// </summary>
    public bool loadedInt;
    /// <summary>
    /// Limits the end-of-mission interstitial to one per scene load.
    /// </summary>
    public bool adbool;
    /// <summary>
    /// Set in Awake so SpeedBreakerTrigger can reach the manager from OnTriggerExit; each level
    /// load replaces it with the new scene's manager.
    /// </summary>
    public static GameManager instance;
    public GameObject playerCar;
    public GameObject Explosion;
    //Gameover
    public Text totalCashPause;
    public Text totalCashFail;
    public Text totalCahComplete;
    public Text passSpeedBumpPaue;
    public Text passSpeedBumpFail;
    public Text passSpeedBumpComplete;
    public Text totalTimePause;
    public Text totalTimeFail;
    public Text totalTimeComplete;
    public GameObject pausePanel;
    public GameObject missionFailedPanel;
    public GameObject missionCompletePanel;
    public GameObject PlayModePanel;
    public GameObject ratePanel;
    public bool isMissionFailed;
    public bool isMissionComplete;
    /// <summary>
    /// Steering mode counter cycled by changeController: 1 is the steering wheel, 2 is the
    /// accelerometer and 0 is neither.
    /// </summary>
    public int swapNo;
    //Level time
    public int[] levelTime;
    public float missionTime;
    public Text timeText;
    public float minutes;
    public float seconds;
    //SpeedBumps
    public int totalSpeedBumps;
    public int[] speedBumps;
    public Text speedBumpText;
    public int speedBumpPassed;
    /// <summary>
    /// Guards onMissionEnd so cash is added and progress is saved only once, even if the method is
    /// called again.
    /// </summary>
    public bool onceComplete;
    public bool ratePanelOnce;
    public bool isAdsEnable = true;
    void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start()
    {
        pausePanel.SetActive(false);
        missionFailedPanel.SetActive(false);
        missionCompletePanel.SetActive(false);
        PlayModePanel.SetActive(true);        
        // Shows whatever minutes and seconds hold before the first Update overwrites them.
        timeText.text = minutes.ToString("00") + " : " + seconds.ToString("00");
        // Found by tag; changeController reads the car controller component from this object.
        playerCar = GameObject.FindGameObjectWithTag("Player");
        totalSpeedBumps = speedBumps[PlayerPrefs.GetInt("LevelID")];
        missionTime = levelTime[PlayerPrefs.GetInt("LevelID")];
        // Time.timeScale is static and carries over scene loads, and next reloads the scene
        // without resetting it, so the reset is needed here.
        Time.timeScale = 1.0f;
        AdMobId = "ca-app-pub-0000000000000000/0000000000";
        InterstitialId = "ca-app-pub-0000000000000000/1111111111";
        initAdmob();
        ShowBanner();
        // AudioListener.pause also carries over scenes, so this undoes a pause left by pause() or
        // by the menu's loading screen.
        AudioListener.pause = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (!isMissionFailed && !isMissionComplete)
        {
            speedBumpText.text = speedBumpPassed.ToString() + " / " + totalSpeedBumps.ToString();
            //timer
            missionTime = missionTime - Time.deltaTime;
            // Example: with 75.4 seconds left, minutes is 1 and seconds is 15.4, shown as "01 :
            // 15".
            seconds = (missionTime % 60);
            minutes = Mathf.Floor(missionTime / 60);
            timeText.text = minutes.ToString("00") + " : " + Mathf.RoundToInt(seconds).ToString("00");
            // In C# the remainder keeps the sign of the dividend, so both parts are at or below
            // zero only once missionTime reaches zero. Between 0 and 0.5 the rounded display
            // already reads "00 : 00" before failure.
            if (seconds <= 0 && minutes <= 0)
            {
                isMissionFailed = true;
                onMissionEnd();
            }
        }
        // This runs outside the timer block, and setting isMissionComplete stops the timer from
        // the next frame. The complete panel comes from either answer to the rate panel calling
        // onMissionEnd.
        if (!isMissionFailed && speedBumpPassed >= totalSpeedBumps)
        {
            isMissionComplete = true;
            if (!ratePanelOnce)
            {
                ratePanel.SetActive(true);
                ratePanelOnce = true;
            }
        }

        // GetKey is true on every frame the key is held, and Update keeps running at timeScale 0,
        // so pause runs again on each of those frames.
        if (Input.GetKey(KeyCode.Escape))
        {
            pause();
        }
    }
    public void YesRateUs()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.carbump.Extreme.speedbump.crosy.road.speedbreaker.challenge");
        ratePanel.SetActive(false);
        onMissionEnd();
    }
    public void NoRemindMelatter()
    {
        ratePanel.SetActive(false);
        onMissionEnd();
    }

    public void onMissionEnd()
    {
        // Invoke calls showadInt by name after 0.2 seconds, so renaming that method stops the call
        // without a compile error.
        if (!adbool)
        {
            Invoke("showadInt", 0.2f);
            adbool = true;
        }
        // Completion needs isMissionFailed to be false, and failure is only detected while
        // isMissionComplete is false, so at most one of the branches below runs.
        if (!onceComplete)
        {
            if (isMissionComplete)
            {
                missionCompletePanel.SetActive(true);
                int totalCash = PlayerPrefs.GetInt("TotalCash");
                // Each passed bump is worth one unit of cash: 120 saved plus 8 passed stores 128.
                totalCash = totalCash + speedBumpPassed;
                PlayerPrefs.SetInt("TotalCash", totalCash);
                totalCahComplete.text = PlayerPrefs.GetInt("TotalCash").ToString();
                passSpeedBumpComplete.text = speedBumpPassed.ToString();
                totalTimeComplete.text = levelTime[PlayerPrefs.GetInt("LevelID")].ToString();
                int levelNO = PlayerPrefs.GetInt("LevelComplete");
                // Progress advances only when the level played equals LevelComplete. The cap keeps
                // the stored value at 4 or less: LevelID 4 with LevelComplete 4 gives 5, which is
                // not saved.
                if (PlayerPrefs.GetInt("LevelID") == levelNO)
                {
                    levelNO++;
                }
                if (levelNO < 5)
                {
                    PlayerPrefs.SetInt("LevelComplete", levelNO);
                }
            }
            if (isMissionFailed)
            {
                missionFailedPanel.SetActive(true);
                totalCashFail.text = PlayerPrefs.GetInt("TotalCash").ToString();
                passSpeedBumpFail.text = speedBumpPassed.ToString();
                totalTimeFail.text = levelTime[PlayerPrefs.GetInt("LevelID")].ToString();
            }
            onceComplete = true;
        }
    }

    /// <summary>
    /// Shows the pause panel with saved cash, bumps passed and the level's full time limit, then
    /// stops game time; resume reverses each step.
    /// </summary>
    public void pause()
    {
        pausePanel.SetActive(true);
        AudioListener.pause = true;
        totalCashPause.text = PlayerPrefs.GetInt("TotalCash").ToString();
        passSpeedBumpPaue.text = speedBumpPassed.ToString();
        totalTimePause.text = levelTime[PlayerPrefs.GetInt("LevelID")].ToString();
        ShowInterstitial();
        // With timeScale 0, Time.deltaTime becomes zero, so the mission timer in Update stops
        // counting.
        Time.timeScale = 0.0f;
    }
    public void resume()
    {
        pausePanel.SetActive(false);
        AudioListener.pause = false;
        Time.timeScale = 1.0f;
    }
    public void retry()
    {
        // Reset before loading because the pause panel leaves timeScale at 0 and it would carry
        // into the reloaded scene.
        Time.timeScale = 1.0f;
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
    public void exit()
    {
        Application.Quit();
    }
    public void more()
    {
        Application.OpenURL("https://play.google.com/store/apps/developer?id=Example+Studio");
    }
    public void mainMenu()
    {
        Time.timeScale = 1.0f;
        SceneManager.LoadScene("MainMenu");
    }

    /// <summary>
    /// LevelID 2 becomes 3, while LevelID 4 stays at 4, so next on the last level replays it. The
    /// reload runs Start again with the new index.
    /// </summary>
    public void next()
    {
        int levelid = PlayerPrefs.GetInt("LevelID"); levelid++;
        if (levelid > 4)
        {
            levelid = 4;
        }
        PlayerPrefs.SetInt("LevelID", levelid);
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
    public void changeController()
    {

        // Starting from 0, successive calls give wheel, then accelerometer, then neither, and the
        // third call resets the counter so the cycle repeats.
        swapNo++;
        if (swapNo == 1)
        {
            playerCar.GetComponent<RCC_CarControllerV3>().RCCSettings.useAccelerometerForSteering = false;
            playerCar.GetComponent<RCC_CarControllerV3>().RCCSettings.useSteeringWheelForSteering = true;
        }
        else if (swapNo == 2)
        {
            playerCar.GetComponent<RCC_CarControllerV3>().RCCSettings.useAccelerometerForSteering = true;
            playerCar.GetComponent<RCC_CarControllerV3>().RCCSettings.useSteeringWheelForSteering = false;
        }
        else
        {
            playerCar.GetComponent<RCC_CarControllerV3>().RCCSettings.useAccelerometerForSteering = false;
            playerCar.GetComponent<RCC_CarControllerV3>().RCCSettings.useSteeringWheelForSteering = false;
            swapNo = 0;
        }
    }
    public void showadInt()
    {
        ShowInterstitial();
    }
    /// <summary>
    /// Subscribes the four handlers before the SDK is initialised with the two unit IDs; OnDestroy
    /// removes the same four.
    /// </summary>
    public void initAdmob()
    {
        ad = admob.Admob.Instance();
        ad.bannerEventHandler += onBannerEvent;
        ad.interstitialEventHandler += onInterstitialEvent;
        ad.rewardedVideoEventHandler += onRewardedVideoEvent;
        ad.nativeBannerEventHandler += onNativeBannerEvent;
        ad.initAdmob(AdMobId, InterstitialId);
        Debug.Log("admob inited -------------");
    }
    void OnDestroy()
    {
        ad.bannerEventHandler -= onBannerEvent;
        ad.interstitialEventHandler -= onInterstitialEvent;
        ad.rewardedVideoEventHandler -= onRewardedVideoEvent;
        ad.nativeBannerEventHandler -= onNativeBannerEvent;
    }
    void ShowBanner()
    {
        if (isAdsEnable)
        {
            Debug.Log("ShowBanner are enabled");
            admob.Admob.Instance().showBannerRelative(admob.AdSize.Banner, admob.AdPosition.TOP_RIGHT, 0, "defaultBanner");
        }
    }
    /// <summary>
    /// Shows a ready ad at once. Otherwise it requests a load, and onInterstitialEvent shows the ad
    /// when onAdLoaded arrives, because loadedInt is set first.
    /// </summary>
    void ShowInterstitial()
    {
        if (isAdsEnable)
        {
            Debug.Log("ShowInterstitial are enabled");
            loadedInt = true;
            if (ad.isInterstitialReady())
            {
                Debug.Log("Interstitial Shown::::");
                ad.showInterstitial();
            }
            else
            {
                Debug.Log("Interstitail Not Ready/Reloaded::::");
                ad.loadInterstitial();
            }
        }
    }

    void onInterstitialEvent(string eventName, string msg)
    {
        Debug.Log("handler onAdmobEvent---" + eventName + "   " + msg);
        if (eventName == admob.AdmobEvent.onAdLoaded && loadedInt)
        {
            admob.Admob.Instance().showInterstitial();
        }
        // After a close the next ad is preloaded and loadedInt is cleared, so that preload waits
        // for the next ShowInterstitial instead of showing at once.
        if (eventName == admob.AdmobEvent.onAdClosed)
        {
            admob.Admob.Instance().loadInterstitial();
            loadedInt = false;
        }
    }
    public void RemoveBanner()
    {
        admob.Admob.Instance().removeBanner("defaultBanner");
    }
    void onBannerEvent(string eventName, string msg)
    {
        Debug.Log("handler onAdmobBannerEvent---" + eventName + "   " + msg);
    }

    void onRewardedVideoEvent(string eventName, string msg)
    {
        Debug.Log("handler onRewardedVideoEvent---" + eventName + "   " + msg);
    }

    void onNativeBannerEvent(string eventName, string msg)
    {
        Debug.Log("handler onAdmobNativeBannerEvent---" + eventName + "   " + msg);
    }
}

/*
 * Drives the main menu scene as a chain of panels: main menu, then car selection, then level
 * selection, then a timed loading screen that opens the next scene in build order. Progress lives
 * in PlayerPrefs. TotalCash is spent on cars and CarUnlock holds the highest owned car index.
 * carSelectedNo and LevelID are handed to the game scene, and LevelComplete decides how many level
 * locks are hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
public class MainMenuManager : MonoBehaviour
{
    private admob.Admob ad;
    public string AdMobId;
    public string InterstitialId;
    public bool loadedInt;
    public bool adbool;
    public GameObject mainmenuPanel;
    public GameObject carSelectionPanel;
    public GameObject levelSelectionPanel;
    public GameObject loadingPanel;
    public GameObject[] levelLocks;
    /// <summary>
    /// levelLoad's parameter has the same name and hides this field, so levelLoad writes only the
    /// LevelID preference and leaves this field unchanged.
    /// </summary>
    int levelNo;
    //Car selection
    public GameObject[] veichles;
    /// <summary>
    /// Index of the car on display, kept between 0 and 4 by Carforward and Carbackwork.
    /// </summary>
    public int veichleNo;
    /// <summary>
    /// Set by levelLoad; while it is true, Update counts loadingTimer toward 3 seconds.
    /// </summary>
    public bool loadingStart;
    public float loadingTimer;
    public Text LoadingText;
    public GameObject buyBtn;
    public GameObject selectBtn;
    public Sprite[] priceImage;
    public int[] carPrice;
    public Text totalCashCarPanel;
    public Text totalCashLevelPanel;

    public bool isAdsEnable = true;
    // Use this for initialization
    void Start()
    {        
        Time.timeScale = 1.0f;
        AdMobId = "ca-app-pub-0000000000000000/0000000000";
        InterstitialId = "ca-app-pub-0000000000000000/1111111111";
        initAdmob();
        // Removes the banner named "defaultBanner", the same name GameManager uses for the banner
        // it shows.
        RemoveBanner();
        // Number of level locks to hide. It is 0 on first run, and GameManager stores at most 4.
        levelNo = PlayerPrefs.GetInt("LevelComplete");
        mainmenuPanel.SetActive(true);
        levelSelectionPanel.SetActive(false);
        carSelectionPanel.SetActive(false);
        loadingPanel.SetActive(false);
        totalCashCarPanel.text = PlayerPrefs.GetInt("TotalCash").ToString();
        totalCashLevelPanel.text = PlayerPrefs.GetInt("TotalCash").ToString();
        // Runs after levelNo is read, since Levels hides that many locks.
        Levels();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKey(KeyCode.Escape))
        {
            back();
        }
        if (loadingStart)
        {
            // Audio stays paused into the game scene until GameManager.Start unpauses it.
            AudioListener.pause = true;
            if (loadingTimer <= 3)
            {
                loadingTimer += Time.deltaTime;
                // Clearing loadingStart keeps the scene load from being requested again on later
                // frames.
                if (loadingTimer > 3)
                {
                    loadingStart = false;
                    SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
                }
            }
            // Example: 1.5 seconds gives (int)(0.5 * 100), shown as "50 %".
            LoadingText.text = ((int)((loadingTimer / 3) * 100)).ToString() + " %";
        }
    }

    public void play()
    {
        mainmenuPanel.SetActive(false);
        carSelectionPanel.SetActive(true);
    }
    public void buy()
    {
        // When the price is above the balance, nothing changes and the buy button stays shown.
        if (carPrice[veichleNo] <= PlayerPrefs.GetInt("TotalCash"))
        {
            int totalCash = PlayerPrefs.GetInt("TotalCash");
            totalCash = totalCash - carPrice[veichleNo];
            PlayerPrefs.SetInt("TotalCash", totalCash);
            // Stores only the bought index. carSelection treats every car at or below it as owned,
            // so buying car 3 with CarUnlock at 1 also opens car 2.
            PlayerPrefs.SetInt("CarUnlock", veichleNo);
            totalCashCarPanel.text = PlayerPrefs.GetInt("TotalCash").ToString();
            totalCashLevelPanel.text = PlayerPrefs.GetInt("TotalCash").ToString();
            buyBtn.SetActive(false);
            selectBtn.SetActive(true);
        }
    }

    public void startGame()
    {
        // LevelLoader reads this in the game scene to enable the matching vehicle.
        PlayerPrefs.SetInt("carSelectedNo", veichleNo);
        carSelectionPanel.SetActive(false);
        levelSelectionPanel.SetActive(true);
    }

    public void Carforward()
    {
        veichleNo++;
        if (veichleNo > 4)
        {
            veichleNo = 0;
        }
        carSelection();
    }
    public void Carbackwork()
    {
        veichleNo--;
        if (veichleNo < 0)
        {
            veichleNo = 4;
        }
        carSelection();
    }

    public void carSelection()
    {
        for (int i = 0; i <= 4; i++)
        {
            veichles[i].SetActive(false);
        }
        // CarUnlock defaults to 0, so car 0 is always selectable and price sprites are offset by
        // one. For example, car 2 with CarUnlock 1 shows priceImage[1].
        if (veichleNo > PlayerPrefs.GetInt("CarUnlock"))
        {
            buyBtn.GetComponent<Image>().sprite = priceImage[veichleNo - 1];
            buyBtn.SetActive(true);
            selectBtn.SetActive(false);
        }
        else
        {
            buyBtn.SetActive(false);
            selectBtn.SetActive(true);
        }
        veichles[veichleNo].SetActive(true);
    }
    public void back()
    {
        mainmenuPanel.SetActive(true);
        levelSelectionPanel.SetActive(false);
        carSelectionPanel.SetActive(false);
        loadingPanel.SetActive(false);
    }
    public void more()
    {
        Application.OpenURL("https://play.google.com/store/apps/developer?id=Example+Studio");
    }
    public void levelLoad(int levelNo)
    {
        // GameManager and LevelLoader read this index in the next scene.
        PlayerPrefs.SetInt("LevelID", levelNo);
        loadingPanel.SetActive(true);
        loadingStart = true;
    }
    public void Levels()
    {
        // LevelComplete 2 hides locks 0 and 1; a value of 0 hides none.
        for (int i = 0; i < levelNo; i++)
        {
            levelLocks[i].SetActive(false);
        }
    }
    public void exit()
    {
        Application.Quit();
    }

    public void showadInt()
    {
        ShowInterstitial();
    }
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
    /// <summary>
    /// Shows a newly loaded ad only while loadedInt marks a pending ShowInterstitial request, and
    /// preloads the next ad after one closes.
    /// </summary>
    void onInterstitialEvent(string eventName, string msg)
    {
        Debug.Log("handler onAdmobEvent---" + eventName + "   " + msg);
        if (eventName == admob.AdmobEvent.onAdLoaded && loadedInt)
        {
            admob.Admob.Instance().showInterstitial();
        }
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

/*
 * Plays a rewarded video from one of four ad networks chosen at random and reports the result
 * through the success and failure delegates of the latest request. CreateVideoAdsList fills a pick
 * list where each unlocked network appears several times, ShowAdsVideo draws and removes one
 * entry, and the matching Show method starts that network's video or, when it has nothing to show,
 * locks the network. A lock is a timestamp in PlayerPrefs that keeps the network out of the list
 * for six hours. Handlers registered in OnEnable route results into SuccessResult or
 * onFailedVideo, which fire the stored delegate and clear both.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml.Serialization;
using ChartboostSDK;

public class UnityAdsManager : MonoBehaviour
{
    const string Key_ListVideoAds = "Cgga";
    const string Key_LockUnityAds = "CggA";
    const string Key_LockChartboost = "CggB";
    const string Key_LockVungle = "CggC";
    const string Key_LockAdColony = "CggD";

    public enum eType
    {
        UnityAds,
        Chartboost,
        Vungle,
        AdColony,
    }
    public delegate void VoidDelegate();

    /// <summary>
    /// Shared by all four networks; they hold only the latest request, and a new call overwrites
    /// any pending pair.
    /// </summary>
    VoidDelegate UnityAdsVideoFailed;
    VoidDelegate UnityAdsVideoSuccess;

    /// <summary>
    /// Pick list consumed without replacement; it is rebuilt only when empty.
    /// </summary>
    List<eType> m_arrAds = new List<eType>();

    public static event Action<bool, int> UnityAdsVideoCompleted;

    static UnityAdsManager m_instance;
    public static UnityAdsManager Instance { get { return m_instance; } }

    bool m_isEnable;
    int m_videoIndex;

    string m_strUnityAdsIdnr;
    string m_strAdcolonyIdnr;
    string m_strAdcolonyZone;
    string m_strChartboostAppIdnr;
    string m_strChartboostSignature;
    /// <summary>
    /// Set by the Chartboost completion event and read when the video closes.
    /// </summary>
    bool m_isSuccessChartboost;
    
    void Awake()
    {
        m_instance = this;
        m_strUnityAdsIdnr = "YOUR_UNITY_ADS_GAME_ID";
        m_strAdcolonyIdnr = "YOUR_ADCOLONY_APP_ID";
        m_strAdcolonyZone = "YOUR_ADCOLONY_ZONE_ID";
        m_strChartboostAppIdnr = "YOUR_CHARTBOOST_APP_ID";
        m_strChartboostSignature = "YOUR_CHARTBOOST_APP_SIGNATURE";
        // Keeps the singleton and its event subscriptions alive across scene loads.
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            // Deactivating triggers OnDisable and skips SDK setup; m_isEnable stays false, so
            // ShowAdsVideo returns without calling either delegate.
            gameObject.SetActive(false);
            return;
        }

        m_isEnable = true;
        UnityEngine.Advertisements.Advertisement.Initialize(m_strUnityAdsIdnr);
        Vungle.init("YOUR_VUNGLE_ANDROID_APP_ID", "YOUR_VUNGLE_IOS_APP_ID", String.Empty);
        string[] zoneIds = { m_strAdcolonyZone };
        AdColony.Configure(define.AppVersion, m_strAdcolonyIdnr, zoneIds);
        Chartboost.CreateWithAppId(m_strChartboostAppIdnr, m_strChartboostSignature);
    }

    void OnEnable()
    {
        Chartboost.didCompleteRewardedVideo += didCompleteRewardedVideo;
        Chartboost.didFailToLoadRewardedVideo += didFailToLoadRewardedVideo;
        Chartboost.didCloseRewardedVideo += didCloseRewardedVideoChartboost;

        Vungle.onAdFinishedEvent += onAdFinishedEventVungle;

        // Assigned rather than added, so these replace any other AdColony handlers; OnDisable sets
        // them to null.
        AdColony.OnV4VCResult = AdColonyResult;
        AdColony.OnVideoFinished = AdColonyVideoFinished;
    }
    void OnDisable()
    {
        Chartboost.didCompleteRewardedVideo -= didCompleteRewardedVideo;
        Chartboost.didFailToLoadRewardedVideo -= didFailToLoadRewardedVideo;
        Chartboost.didCloseRewardedVideo -= didCloseRewardedVideoChartboost;

        Vungle.onAdFinishedEvent -= onAdFinishedEventVungle;
        AdColony.OnV4VCResult = null;
        AdColony.OnVideoFinished = null;

    }

    void CreateVideoAdsList()
    {
        // Six hours: 3600 * 6 = 21600 seconds.
        int LockTimeSeconds = 3600 * 6;
        string[] keys = {Key_LockUnityAds, Key_LockChartboost, Key_LockVungle, Key_LockAdColony};

        for(int i =0; i < 4; i++)
        {
            if(PlayerPrefs.HasKey(keys[i]))
            {
                // The lock value is a DateTime.ToBinary string, parsed back with FromBinary; locks
                // at least 21600 seconds old are deleted so the network is offered again.
                TimeSpan sub = DateTime.Now.Subtract(DateTime.FromBinary(long.Parse(PlayerPrefs.GetString(keys[i]))));

                if (sub.TotalSeconds >= LockTimeSeconds)
                {
                    PlayerPrefs.DeleteKey(keys[i]);
                }
            }
        }

        // The loop adds UnityAds five times when unlocked; each other network is added twice. With
        // no locks the list holds 5 + 2 + 2 + 2 = 11 entries, so the first pick is UnityAds with
        // chance 5/11.
        for(int i =0; i < 5; i ++)
        {
            if (!PlayerPrefs.HasKey(Key_LockUnityAds))
            {
                m_arrAds.Add(eType.UnityAds);
            }
        }

        for (int i = 0; i < 2; i++)
        {
            if (!PlayerPrefs.HasKey(Key_LockChartboost))
            {
                m_arrAds.Add(eType.Chartboost);
            }
            if (!PlayerPrefs.HasKey(Key_LockVungle))
            {
                m_arrAds.Add(eType.Vungle);
            }
            if (!PlayerPrefs.HasKey(Key_LockAdColony))
            {
                m_arrAds.Add(eType.AdColony);
            }
        }
    }

    public void ShowAdsVideo(int index, VoidDelegate funcSuccess, VoidDelegate funcFailed)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
            return;

        // The delegates are stored before the m_isEnable check, yet a disabled manager returns
        // without invoking them.
        UnityAdsVideoFailed = funcFailed;
        UnityAdsVideoSuccess = funcSuccess;
        m_videoIndex = index;

        if (!m_isEnable)
            return;

        if (m_arrAds.Count <= 0)
            CreateVideoAdsList();

        if (m_arrAds.Count > 0)
        {
            int nIndex = UnityEngine.Random.Range(0, m_arrAds.Count);
            eType type = m_arrAds[nIndex];
            // Removing the pick means one full list gives 11 shows before it is rebuilt.
            m_arrAds.RemoveAt(nIndex);
            switch (type)
            {
                case eType.UnityAds:
                    ShowUnityAds(funcSuccess, funcFailed);
                    break;

                case eType.Chartboost:
                    ShowChartboostAds(funcSuccess, funcFailed);
                    break;

                case eType.Vungle:
                    ShowVungleAds(funcSuccess, funcFailed);
                    break;

                case eType.AdColony:
                    ShowAdColonyAds(funcSuccess, funcFailed);
                    break;
            }
            
        }
        else
            GameRoom.GetRoom().ShowMessageBox("Please, Try again tomorrow.");
    }

    #region UNITYADS
    public bool ShowUnityAds(VoidDelegate funcSuccess, VoidDelegate funcFailed)
    {
        UnityAdsVideoFailed = funcFailed;
        UnityAdsVideoSuccess = funcSuccess;

        if (UnityEngine.Advertisements.Advertisement.IsReady())
        {
            UnityEngine.Advertisements.Advertisement.Show("rewardedVideoZone", new UnityEngine.Advertisements.ShowOptions
            {
                resultCallback = result =>
                {
                    if (result == UnityEngine.Advertisements.ShowResult.Finished)
                    {
                        SuccessResult();
                    }
                    else
                    {
                        onFailedVideo();
                    }
                }
            });

            return true;
        }
        else
        {
            // A network that is not ready is locked for six hours and the request fails at once.
            PlayerPrefs.SetString(Key_LockUnityAds, DateTime.Now.ToBinary().ToString());
            onFailedVideo();
        }

        return false;
    }

    #endregion

    void onFailedVideo()
    {
        if (UnityAdsVideoFailed != null)
            UnityAdsVideoFailed();

        // Both delegates are cleared so a later event from any network cannot fire them a second
        // time.
        UnityAdsVideoFailed = null;
        UnityAdsVideoSuccess = null;
    }

    #region CHARTBOOST

    public void ShowChartboostAds(VoidDelegate funcSuccess, VoidDelegate funcFailed)
    {
        UnityAdsVideoFailed = funcFailed;
        UnityAdsVideoSuccess = funcSuccess;
        Chartboost.showRewardedVideo(CBLocation.Default);
    }

    void didCloseRewardedVideoChartboost(CBLocation location)
    {
        // Close reports success only if the completion event was seen for this video.
        if (m_isSuccessChartboost)
        {
            SuccessResult();
        }
        else
        {
            onFailedVideo();
        }
    }

    void didFailToLoadRewardedVideo(CBLocation location, CBImpressionError error)
    {
        m_isSuccessChartboost = false;
        // A load failure locks Chartboost, unlike a video closed without completion, which only
        // fails.
        PlayerPrefs.SetString(Key_LockChartboost, DateTime.Now.ToBinary().ToString());
        onFailedVideo();
    }

    void didCompleteRewardedVideo(CBLocation location, int code)
    {
        m_isSuccessChartboost = true;
    }
    #endregion

    #region VUNGLE
    public void ShowVungleAds(VoidDelegate funcSuccess, VoidDelegate funcFailed)
    {
        if (Vungle.isAdvertAvailable())
        {
            UnityAdsVideoFailed = funcFailed;
            UnityAdsVideoSuccess = funcSuccess;

            var options = new Dictionary<string, object>
                    {
                        {"incentivized", true},
                    };
            Vungle.playAdWithOptions(options);
        }
        else
        {
            PlayerPrefs.SetString(Key_LockVungle, DateTime.Now.ToBinary().ToString());
            onFailedVideo();
        }
    }
    void onAdFinishedEventVungle(AdFinishedEventArgs args)
    {
        if (args.IsCompletedView)
        {
            SuccessResult();
        }
        else
        {
            // An incomplete view locks Vungle as well as failing the request.
            PlayerPrefs.SetString(Key_LockVungle, DateTime.Now.ToBinary().ToString());
            onFailedVideo();
        }
    }
    #endregion

    #region AdColony

    public void ShowAdColonyAds(VoidDelegate funcSuccess, VoidDelegate funcFailed)
    {
        UnityAdsVideoFailed = funcFailed;
        UnityAdsVideoSuccess = funcSuccess;

        if (AdColony.IsV4VCAvailable(m_strAdcolonyZone))
        {
            AdColony.ShowV4VC(false, m_strAdcolonyZone);
        }
        else
        {
            PlayerPrefs.SetString(Key_LockAdColony, DateTime.Now.ToBinary().ToString());
            onFailedVideo();
        }
    }

    void AdColonyResult(bool success, string name, int amount)
    {
        if (success)
        {
            SuccessResult();
        }
        else
        {
            onFailedVideo();
        }
    }

    void AdColonyVideoFinished(bool ad_was_shown)
    {
        if (!ad_was_shown)
        {
            PlayerPrefs.SetString(Key_LockAdColony, DateTime.Now.ToBinary().ToString());
        }
        // Runs whether or not the ad was shown; if AdColonyResult already ran SuccessResult, the
        // delegates are null and nothing fires.
        onFailedVideo();
    }

    #endregion

    void SuccessResult()
    {
        if (UnityAdsVideoSuccess != null)
            UnityAdsVideoSuccess();

        UnityAdsVideoFailed = null;
        UnityAdsVideoSuccess = null;

        // The static event carries the index passed to ShowAdsVideo, so listeners can tell which
        // reward slot completed.
        if (UnityAdsVideoCompleted != null)
            UnityAdsVideoCompleted(true, m_videoIndex);
    }
}

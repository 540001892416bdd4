/*
 * Keeps level progress and game settings as strings of '0' and '1' characters, one character per
 * flag, and stores them through SecurePlayerPrefs and PlayerPrefs. Only one instance survives
 * scene loads: OnEnable loads the strings and builds the opened and completed arrays, and in scene
 * 2 Init pairs those flags with the tagged level buttons, sorted by their numeric names. OpenLevel
 * and CompleteLevel update the arrays, the Level objects and the strings together. At each scene
 * load it may save progress or show an interstitial ad, and when a rewarded video closes it
 * unlocks the level stored in SelectedLevel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System;
using UnityEngine.UI;
using SecPlayerPrefs;
using AppodealAds.Unity.Common;
using AppodealAds.Unity.Api;
using UnityEngine.Analytics;

public class LevelManager : MonoBehaviour, IRewardedVideoAdListener
{
    /// <summary>
    /// Level buttons found by tag and sorted by the number in their names; filled only while scene
    /// 2 is loaded.
    /// </summary>
    GameObject[] AllLevels;

    /// <summary>
    /// Indexed by level id, which is the button number minus one; kept in step with OpenedLevels
    /// and CompletedLevels.
    /// </summary>
    public bool[] opened;
    public bool[] completed;

    public Level[] levels;

    /// <summary>
    /// Static, so a second copy made when a scene is loaded again sees true and destroys itself in
    /// OnEnable.
    /// </summary>
    static bool created = false;

    /// <summary>
    /// Build index of the loaded scene; 2 is the scene that holds the level buttons and the
    /// LevelSelect object.
    /// </summary>
    int CurrentScene;

    /// <summary>
    /// OnLevelWasLoaded checks these counters against 3 and resets them to zero there.
    /// </summary>
    public int BackTomenuIterations = 0, NextLevelIterations = 0;

    public bool ThreeGamesWasPlayn = false;

    int Restarts = 0;

    /// <summary>
    /// Zero-based index of the level that the pending rewarded video will unlock when the ad
    /// closes.
    /// </summary>
    int SelectedLevel;

    /// <summary>
    /// One character per setting, at the position given by SetSettingsKey; for example position 3
    /// holds UnlockAll.
    /// </summary>
    string GameSettings;

    string CompletedLevels;

    string OpenedLevels;

    private string appKey = "YOUR_APPODEAL_APP_KEY";

    /// <summary>
    /// Length of the progress strings and arrays; scene 2 needs at least this many tagged buttons.
    /// </summary>
    private int LevelCount = 48;


    /// <summary>
    /// Updates the Level object, the array and the string together, but repaints the icon only in
    /// scene 2, where the Level's text and image belong to buttons that still exist.
    /// </summary>
    public void OpenLevel(Level l)
    {
        l.IsOpen = true;
        opened[l.id] = true;
        OpenedLevels = SetBoolKey(OpenedLevels, l.id, true);
        if (CurrentScene == 2) l.ChangeLevelStatus();

    }

    /// <summary>
    /// Also opens the next level unless this is the last one: with 48 levels, completing id 46
    /// opens id 47 and completing id 47 opens nothing.
    /// </summary>
    public void CompleteLevel(Level l)
    {
        l.IsComplete = true;
        completed[l.id] = true;
        if (l.id + 1 != levels.Length) OpenLevel(levels[l.id + 1]);
        CompletedLevels = SetBoolKey(CompletedLevels, l.id, true);
    }

    /// <summary>
    /// Copies the flags back from the Level objects, for cases where those were changed directly.
    /// </summary>
    public void RefreshAll()
    {
        for (int i = 0; i < levels.Length; i++)
        {
            opened[i] = levels[i].IsOpen;
            completed[i] = levels[i].IsComplete;
        }
    }

    /// <summary>
    /// Rebuilds each Level from its button, and each constructor call repaints it; button "5" reads
    /// opened[4] and completed[4].
    /// </summary>
    public void UpdateLevelIcons()
    {
        for (int i = 0; i < levels.Length; i++)
        {
            levels[i] = new Level(AllLevels[i], opened[int.Parse(AllLevels[i].name) - 1], completed[int.Parse(AllLevels[i].name) - 1]);
        }
    }

    /// <summary>
    /// With reset true, it reloads the arrays from the strings and allocates a new Level array;
    /// with false, it keeps the arrays and only binds them to the buttons of the new scene.
    /// </summary>
    public void Init(bool reset)
    {
        if (reset)
        {
            levels = new Level[LevelCount];
            opened = new bool[LevelCount];
            completed = new bool[LevelCount];
            for (int i = 0; i < LevelCount; i++)
            {
                opened[i] = GetBoolKey(OpenedLevels, i);
                completed[i] = GetBoolKey(CompletedLevels, i);
            }
        }
        if (CurrentScene == 2)
        {
            AllLevels = GameObject.FindGameObjectsWithTag("Level");
            // Exchange sort on the numeric names, so AllLevels[i] becomes button i+1 when the
            // names run from 1 to 48; int.Parse throws if a tagged object's name is not a number.
            for (int j = 0; j < AllLevels.Length - 1; j++)
            {
                for (int i = j + 1; i < AllLevels.Length; i++)
                {
                    if (int.Parse(AllLevels[i].name) < int.Parse(AllLevels[j].name))
                    {
                        GameObject tmp = AllLevels[j];
                        AllLevels[j] = AllLevels[i];
                        AllLevels[i] = tmp;
                    }
                }
            }
            // Loops LevelCount times over AllLevels, so it needs at least LevelCount tagged
            // objects.
            for (int i = 0; i < LevelCount; i++)
            {
                levels[i] = new Level(AllLevels[i], opened[int.Parse(AllLevels[i].name) - 1], completed[int.Parse(AllLevels[i].name) - 1]);
            }
        }
    }

    /// <summary>
    /// Strings are immutable, so it copies to a char array, sets one character and returns a new
    /// string that the caller must assign; an id at or past the length throws.
    /// </summary>
    string SetBoolKey(string array, int id, bool key)
    {
        char[] chars = array.ToCharArray();
        chars[id] = key ? '1' : '0';
        return new string(chars);
    }

    /// <summary>
    /// Any character other than '1' reads as false.
    /// </summary>
    bool GetBoolKey(string array, int id)
    {
        return array[id] == '1';
    }

    /// <summary>
    /// Unity calls this after each scene load with the build index. Progress is saved only when
    /// NextLevelIterations has reached 3. An interstitial is shown only when ads are not disabled
    /// and one is already loaded, with no waiting.
    /// </summary>
    void OnLevelWasLoaded(int level)
    {

        if (NextLevelIterations == 3)
        {
            SaveData();
            NextLevelIterations = 0;
        }
        if (Menu.DisableAds == false)
        {
            if (BackTomenuIterations == 3)
            {
                BackTomenuIterations = 0;
                if (Appodeal.isLoaded(Appodeal.INTERSTITIAL))
                {
                    Appodeal.show(Appodeal.INTERSTITIAL);
                }
            }
            if (ThreeGamesWasPlayn)
            {
                ThreeGamesWasPlayn = false;
                if (Appodeal.isLoaded(Appodeal.INTERSTITIAL))
                {
                    Appodeal.show(Appodeal.INTERSTITIAL);
                }
            }
        }
        // Updated after the ad checks; Init(false) then binds the kept flags to the buttons of the
        // new scene.
        CurrentScene = level;
        if (CurrentScene == 2) Init(false);
    }

    /// <summary>
    /// Compares against a string of LevelCount '1' characters and keeps the setting bit and
    /// Menu.AllOpened in step with the result.
    /// </summary>
    public bool CheckOpened()
    {
        if (OpenedLevels == fillStringKeys(string.Empty, '1'))
        {
            SetSettingsKey("AllOpened", true);
            Menu.AllOpened = true;
            return true;
        }
        else
        {
            SetSettingsKey("AllOpened", false);
            Menu.AllOpened = false;
            return false;
        }
    }

    /// <summary>
    /// Remembers the index so the close callback knows which level to open.
    /// </summary>
    public void WatchVideo( int levelid)
    {
        SelectedLevel = levelid;
        StartCoroutine(Watch(levelid));      
    }

    /// <summary>
    /// If no ad is ready, it shows the "Fade" image and the activity spinner and polls each frame
    /// until an ad loads or about 7.5 seconds of deltaTime have passed; if none has loaded by then,
    /// it hides both and nothing is unlocked.
    /// </summary>
    IEnumerator Watch(int levelid)
    {
        if (Appodeal.isLoaded(Appodeal.REWARDED_VIDEO))
        {
            Appodeal.show(Appodeal.REWARDED_VIDEO);
        }
        else
        {
            float startTime = 0;
            Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Large);
            GameObject.FindGameObjectWithTag("Fade").GetComponent<Image>().enabled = true;
            Handheld.StartActivityIndicator();
            while ((!Appodeal.isLoaded(Appodeal.REWARDED_VIDEO)) && startTime < 7.5f)
            {
                startTime += Time.deltaTime;
                yield return null;
            }
            GameObject.FindGameObjectWithTag("Fade").GetComponent<Image>().enabled = false;
            Handheld.StopActivityIndicator();
            if (Appodeal.isLoaded(Appodeal.REWARDED_VIDEO))
            {
                Appodeal.show(Appodeal.REWARDED_VIDEO);
            }


        }


    }
    /// <inheritdoc />
    public void onRewardedVideoLoaded()
    {
    }


    public void onRewardedVideoFailedToLoad()
    {
    }


    public void onRewardedVideoShown()
    {
    }


    /// <summary>
    /// Unlocks when the ad is closed, since onRewardedVideoFinished is empty. In scene 2,
    /// LevelSelect loads the level; anywhere else, the fail count is reset and GameManager skips
    /// the level.
    /// </summary>
    public void onRewardedVideoClosed()
    {
        OpenLevel(levels[SelectedLevel]);
        if (CurrentScene == 2) GameObject.FindGameObjectWithTag("LevelSelect").GetComponent<LevelSelect>().UnlockByVideo();
        else
        {
            GameManager.fails = 0;
            GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>().SkipLevel(false);
        }
    }

    public void onRewardedVideoFinished(int amount, string name)
    {
    }

    /// <summary>
    /// Maps each name to a character position from 0 to 5 and ignores unknown names; the
    /// 7-character default leaves position 6 unused by these names.
    /// </summary>
    public void SetSettingsKey(string KeyName, bool value)
    {
        int type = 0;
        switch (KeyName)
        {
            case "AudioMute":
                type = 0;
                break;
            case "EffectsDisable":
                type = 1;
                break;
            case "RemoveAds":
                type = 2;
                break;
            case "UnlockAll":
                type = 3;
                break;
            case "AllOpened":
                type = 4;
                break;
            case "Eco":
                type = 5;
                break;
            default:
                return;
        }
        GameSettings = SetBoolKey(GameSettings, type, value);
    }

    /// <summary>
    /// Returns false for an unknown name.
    /// </summary>
    public bool GetSettingsKey(string KeyName)
    {
        int type = 0;
        switch (KeyName)
        {
            case "AudioMute":
                type = 0;
                break;
            case "EffectsDisable":
                type = 1;
                break;
            case "RemoveAds":
                type = 2;
                break;
            case "UnlockAll":
                type = 3;
                break;
            case "AllOpened":
                type = 4;
                break;
            case "Eco":
                type = 5;
                break;
            default:
                return false;
        }
        return GetBoolKey(GameSettings, type);
    }

    /// <summary>
    /// Pads s up to LevelCount characters with value; "" with '1' gives 48 ones, and an s already
    /// at or past LevelCount comes back unchanged.
    /// </summary>
    string fillStringKeys(string s, char value)
    {
        for (int i = s.Length; i < LevelCount; i++)
        {
            s += value;
        }
        return s;
    }

    /// <summary>
    /// Only the first instance registers itself as the rewarded-video listener, initializes
    /// Appodeal and loads the stored strings; later copies are destroyed.
    /// </summary>
    void OnEnable()
    {
        if (created)
        {
            Destroy(gameObject);
        }
        else
        {
            created = true;
            DontDestroyOnLoad(gameObject);

            Appodeal.disableLocationPermissionCheck();
            Appodeal.setRewardedVideoCallbacks(this);
            Appodeal.initialize(appKey, Appodeal.INTERSTITIAL | Appodeal.REWARDED_VIDEO);

            GameSettings = SecurePlayerPrefs.GetString("GameSettings");
            CompletedLevels = SecurePlayerPrefs.GetString("CompletedLevels");
            Player.ChoosenColor = PlayerPrefs.GetInt("CC");
            if (GameSettings == string.Empty)
            {
                GameSettings = "0000000";
            }
            if (CompletedLevels == string.Empty)
            {
                CompletedLevels = fillStringKeys(CompletedLevels, '0');
            }
            
            // When the UnlockAll bit is set, every level opens whatever was stored; otherwise a
            // first run opens only level 0.
            if (GetBoolKey(GameSettings,3) == true)
            {
                OpenedLevels = fillStringKeys(string.Empty, '1');
            }
            else
            {
                OpenedLevels = SecurePlayerPrefs.GetString("OpenedLevels");
                if (OpenedLevels == string.Empty)
                {
                    OpenedLevels = fillStringKeys(OpenedLevels, '0');
                    OpenedLevels = SetBoolKey(OpenedLevels, 0, true);
                }
                else if (OpenedLevels == fillStringKeys(string.Empty, '1')) SetSettingsKey("AllOpened", true);
            }

            // Called last, so the arrays are built from the final strings.
            Init(true);
        }

    }

    /// <summary>
    /// The all-open string is written to storage later by SaveData.
    /// </summary>
    public void UnlockAll()
    {
        Menu.UnlockAll = true;
        OpenedLevels = string.Empty;
        OpenedLevels = fillStringKeys(OpenedLevels, '1');
        Init(true);
    }

    /// <summary>
    /// Writes only the level strings; settings and the chosen colour are written on pause and on
    /// quit.
    /// </summary>
    void SaveData()
    {
        SecurePlayerPrefs.SetString("OpenedLevels", OpenedLevels);
        SecurePlayerPrefs.SetString("CompletedLevels", CompletedLevels);
    }

    /// <summary>
    /// Unity calls this both on pause and on resume, and it saves either way.
    /// </summary>
    void OnApplicationPause(bool p)
    {
        SaveData();
        SecurePlayerPrefs.SetString("GameSettings", GameSettings);
        PlayerPrefs.SetInt("CC", Player.ChoosenColor);
    }

    void OnApplicationQuit()
    {
        SaveData();
        SecurePlayerPrefs.SetString("GameSettings", GameSettings);
        PlayerPrefs.SetInt("CC", Player.ChoosenColor);
    }
    /// <summary>
    /// Pairs a level button with its flags; id is read from the button's text, not from its name.
    /// </summary>
    [System.Serializable]
    public class Level
    {
        public GameObject LevelObj;
        public bool IsOpen;
        public bool IsComplete;
        public int id;
        public Text text;
        public Image complete;
        /// <summary>
        /// Expects a Text child showing the level number and a second child holding the completion
        /// Image; for example text "12" gives id 11.
        /// </summary>
        public Level(GameObject obj, bool open, bool comp)
        {
            LevelObj = obj;
            text = LevelObj.GetComponentInChildren<Text>();
            complete = LevelObj.transform.GetChild(1).GetComponent<Image>();
            id = int.Parse(text.text) - 1;
            IsOpen = open;
            IsComplete = comp;
            ChangeLevelStatus();
        }

       public void Init()
        {
            text = LevelObj.GetComponentInChildren<Text>();
            complete = LevelObj.GetComponentInChildren<Image>();
            id = int.Parse(text.text);
        }

        /// <summary>
        /// A locked level gets grey text, and its completion image is left as it was.
        /// </summary>
        public void ChangeLevelStatus()
        {
            if (IsOpen)
            {
                text.color = Color.white;
                if (IsComplete) complete.enabled = true;
                else complete.enabled = false;
            }
            else
            {
                text.color = Color.grey;
            }
        }
    }
}

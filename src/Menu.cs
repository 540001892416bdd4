/*
 * Runs the main menu: Start reads the settings from LevelManager's bit string and from PlayerPrefs
 * into toggles and into static fields that other scripts read, such as DisableAds, UnlockAll, Eco,
 * DisableEffects and EnemySpeed. Difficulty cycles through three levels with an animated
 * indicator, music fades its volume in or out, and purchases and restore go through the Audio
 * component tagged "Audio". Play sets an animator trigger and remembers the scene name, which
 * LoadLevel loads later.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SecPlayerPrefs;

public class Menu : MonoBehaviour {
    Animator a;
    AudioSource audioS;
    public Toggle audioT, effectsT, EcoT;
    public static bool DisableEffects, DisableAds, UnlockAll, AllOpened, Eco;
    public GameObject UnlockButton, RemoveButton, InfinityLevel, RestoreIcon;
    public Camera cam;
    public static float EnemySpeed = 4.5f;
    public Player p;
    public Transform ColourToggle;
    public RectTransform DifficultIm;
    public Text DifText;
    int Difficult;
    Vector3 DifImToMove,DifImToSize;
    bool DifChanging;
    LevelManager lm;
    string LevelName;
    bool musicSwitching;
    float toM;

    /// <summary>
    /// Hides the buttons for purchases that are already owned.
    /// </summary>
    public void Reset() {
        if (DisableAds) RemoveButton.SetActive(false);
        if (UnlockAll || AllOpened) UnlockButton.SetActive(false);
    }
    /// <summary>
    /// Cycles -1, 0, 1 and back to -1, saving the new value before applying its speed, label and
    /// indicator target.
    /// </summary>
    public void ChangeDifficult()
    {
        Difficult++;
        if (Difficult > 1)Difficult = -1;
        PlayerPrefs.SetInt("Dif", Difficult);
        if (Difficult == -1)
        {
            EnemySpeed = 3.5f;
            DifText.text = "Easy";
            DifImToMove = new Vector3(DifficultIm.localPosition.x,-15,DifficultIm.localPosition.z);
            DifImToSize = new Vector3(0.5f, 0.5f, 0.5f);
        }
        if (Difficult == 0)
        {
            EnemySpeed = 4.5f;
            DifText.text = "Normal";
            DifImToMove = new Vector3(DifficultIm.localPosition.x, -25, DifficultIm.localPosition.z);
            DifImToSize = new Vector3(0.75f, 0.75f, 0.75f);
        }
        if (Difficult == 1)
        {
            EnemySpeed = 5.5f;
            DifText.text = "Difficult";
            DifImToMove = new Vector3(DifficultIm.localPosition.x, -35, DifficultIm.localPosition.z);
            DifImToSize = new Vector3(1f, 1f, 1f);
        }
        if (!DifChanging) StartCoroutine(ChangeDifficultStatus());
    }

    /// <summary>
    /// Only one copy runs at a time; it reads the targets each frame, so a further click during the
    /// animation redirects it.
    /// </summary>
    IEnumerator ChangeDifficultStatus()
    {
        DifChanging = true;
        while(Mathf.Abs(DifficultIm.localPosition.y- DifImToMove.y) > 0.1f)
        {
            DifficultIm.localPosition = Vector3.Lerp(DifficultIm.localPosition, DifImToMove, Time.deltaTime *6);
            DifficultIm.localScale = Vector3.Lerp(DifficultIm.localScale, DifImToSize, Time.deltaTime * 6);
            yield return null;
        }
        DifChanging = false;
    }

    public void BuyItem(string id)
    {
        GameObject.FindGameObjectWithTag("Audio").GetComponent<Audio>().BuyProductID(id);
    }


    public void RestoreP()
    {
        GameObject.FindGameObjectWithTag("Audio").GetComponent<Audio>().Restore();
    }

    public void ChangeFPSLimit(bool eco)
    {
        if (eco) Application.targetFrameRate = 30;
        else Application.targetFrameRate = 60;
        lm.SetSettingsKey("Eco", eco);
        Eco = eco;
    }

	/// <summary>
	/// LevelManager must already exist, since every setting is read from it.
	/// </summary>
	void Start () {
        lm = GameObject.FindGameObjectWithTag("LevelManager").GetComponent<LevelManager>();
        a = GetComponent<Animator>();
        audioS = GameObject.FindGameObjectWithTag("Audio").GetComponent<AudioSource>();
        audioT.isOn = lm.GetSettingsKey("AudioMute");
        SwitchMusic(lm.GetSettingsKey("AudioMute"));
        Eco = lm.GetSettingsKey("Eco");
        EcoT.isOn = Eco;
        ChangeFPSLimit(Eco);
        AllOpened = lm.CheckOpened();
        UnlockAll = lm.GetSettingsKey("UnlockAll");
        DisableAds = lm.GetSettingsKey("RemoveAds");
        effectsT.isOn = lm.GetSettingsKey("EffectsDisable");
        ColourToggle.GetChild(2 + Player.ChoosenColor).GetComponent<Toggle>().isOn = true;
        // The stored value is lowered by one and ChangeDifficult raises it again, so stored 1
        // restores Difficult and stored -1 goes through -2 back to Easy; 0, also returned when
        // nothing is stored, goes through -1 to Normal.
        Difficult = PlayerPrefs.GetInt("Dif");
        if(Difficult!=0)
        {
            Difficult--;
            ChangeDifficult();
        }
        else
        {
            Difficult = -1;
            ChangeDifficult();
        }
        Reset();
	}
	
    public void Play(string _LevelName)
    {
        if (_LevelName == "Infinity") a.SetTrigger("Infinity");
        else a.SetTrigger("Play");
        LevelName = _LevelName;
    }

    public void LoadLevel()
    {
        SceneManager.LoadScene(LevelName);
    }

    /// <summary>
    /// Unmutes first when starting near silence and mutes again after fading out; the loop reads
    /// toM each frame, so switching during a fade changes its target.
    /// </summary>
    IEnumerator Music()
    {
        musicSwitching = true;
        if (audioS.volume < 0.02f) audioS.mute = false;
        while (Mathf.Abs(audioS.volume - toM) > 0.01f)
        {
            audioS.volume = Mathf.Lerp(audioS.volume, toM, Time.deltaTime * 5);
            yield return null;
        }
        musicSwitching = false;
        if (audioS.volume < 0.02f) audioS.mute = true;
    }

    /// <summary>
    /// t true means music off, so the volume fades to 0.
    /// </summary>
    public void SwitchMusic(bool t)
    {
            if (t)
            {
                toM = 0;
            }
            else
            {
                toM = 1;
            }
            if (!musicSwitching) StartCoroutine(Music());
            lm.SetSettingsKey("AudioMute", t);

    }

    public void OpenSettings(bool state)
    {
        a.SetBool("Settings", state);
    }

    public void Rate()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.cysavel.lastlight");
    }

    /// <summary>
    /// Turns off HDR and bloom on the camera and puts the player in eco mode when state is true,
    /// then resets GameManager's lowfpsforAntiAnalising counter to zero.
    /// </summary>
    public void SwitchEffects(bool state)
    {
        DisableEffects = state;
        cam.hdr = !DisableEffects;
        cam.GetComponent<UnityStandardAssets.ImageEffects.BloomOptimized>().enabled = !DisableEffects;
        p.EcoMode(DisableEffects);
        lm.SetSettingsKey("EffectsDisable", state);
        GameManager.lowfpsforAntiAnalising = 0;
    }
    
}

/*
 * Drives the level-select screen: buttons load open levels after a fade, while locked ones show an
 * unlock panel that can start a rewarded video through LevelManager or a purchase through the
 * Audio component. Share renders ShareCam to a PNG, saves it and hands it to an Android send
 * intent, and records in PlayerPrefs "SHR" that sharing happened. That record, or either unlock
 * flag in Menu, enables the infinity mode button. Start must run first, since it finds the
 * LevelManager and the animators.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LevelSelect : MonoBehaviour {

    public Animator ShAnim;
    Animator a;
    Animator unlocka;
    public Font ru;
    public Text Header, info, ShareText, InfinityText;
    public Camera Cam, ShareCam;
    LevelManager lm;
    public GameObject UnlockPanel;
    public RectTransform LevelPanel, LevelSlider;
    int SelectedLevel;
    /// <summary>
    /// Static and reloaded from "SHR" in Start; checkShared treats 37 as shared.
    /// </summary>
    public static int shared;
    /// <summary>
    /// Deactivates the panel after waiting for the length of the clip that the animator reports at
    /// that moment.
    /// </summary>
    IEnumerator CloseUnlockWindow()
    {
        unlocka.SetTrigger("close");
        AnimatorClipInfo[] inf = unlocka.GetCurrentAnimatorClipInfo(0);
        yield return new WaitForSeconds(inf[0].clip.length);
        UnlockPanel.SetActive(false);
    }

    public void UnlockAll()
    {
        GameObject.FindGameObjectWithTag("Audio").GetComponent<Audio>().BuyProductID("unlockall");
    }

    /// <summary>
    /// SelectedLevel holds the one-based level number, which is also the scene name.
    /// </summary>
    public void UnlockByVideo()
    {
        CloseWindow();
        StartCoroutine(Fade(SelectedLevel.ToString()));
    }

    /// <summary>
    /// id is the one-based button number and scene names are those numbers, so id 3 checks
    /// levels[2] and loads scene "3".
    /// </summary>
    public void LoadLevel(int id)
    {
        if (lm.levels[id - 1].IsOpen) StartCoroutine(Fade(id.ToString()));
        else
        {
            SelectedLevel = id;
            UnlockPanel.SetActive(true);
        }
    }

    public void CloseWindow()
    {

        StartCoroutine(CloseUnlockWindow());
    }

    public void WatchAndUnlock()
    {
        // Converts to the zero-based index that LevelManager uses.
        lm.WatchVideo(SelectedLevel - 1);
    }

    IEnumerator Watch()
    {
        yield return new WaitForSeconds(1f);
        CloseWindow();
        lm.OpenLevel(lm.levels[SelectedLevel]);
        LoadLevel(SelectedLevel + 1);
    }

    public void Back()
    {
        StartCoroutine(Fade("Menu"));
    }

    /// <summary>
    /// Loads the scene only after the fade clip's length has passed.
    /// </summary>
    IEnumerator Fade(string level)
    {
        a.SetTrigger("Fade");
        AnimatorClipInfo[] inf = a.GetCurrentAnimatorClipInfo(0);
        yield return new WaitForSeconds(inf[0].clip.length);
        SceneManager.LoadScene(level);
    }


    IEnumerator ShareScreenShot()
    {
        // Waits for the end of the frame so rendering for that frame is complete before ShareCam
        // renders into its own screen-sized texture.
        yield return new WaitForEndOfFrame();

        RenderTexture rt = new RenderTexture(Screen.width, Screen.height, 24);
        ShareCam.targetTexture = rt;
        ShareCam.Render();
        RenderTexture.active = rt;
        ShareCam.targetTexture = null;
        Texture2D screenTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, true);
        RenderTexture.active = rt;
        screenTexture.ReadPixels(new Rect(0f, 0f, Screen.width, Screen.height), 0, 0);
        screenTexture.Apply();
        RenderTexture.active = null;
        Destroy(rt);
        string toShare = "";
        if (Application.systemLanguage == SystemLanguage.Russian) toShare = "Мне нравится #lastlight ! Если игра наберет 500 тысяч игроков, разработчик добавит 16 новых уровней! #lastlightchallenge http://lastlight.example/lastlight";
        else toShare = "i like #lastlight ! If this game will have 500 thousand players, developer will add 16 new levels! #lastlightchallenge http://lastlight.example/lastlight";
        byte[] dataToSave = screenTexture.EncodeToPNG();
        Destroy(screenTexture);
        string destination = Path.Combine(Application.persistentDataPath, System.DateTime.Now.ToString("yyyy-MM-dd-HHmmss") + ".png");
        // Saved under a timestamped name in persistentDataPath so earlier shots are kept.
        File.WriteAllBytes(destination, dataToSave);


        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));

        AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
        AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + destination);

        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), toShare);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), "Challenge");

        intentObject.Call<AndroidJavaObject>("setType", "image/png");

        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        // Marked shared before the share activity starts, so the infinity button turns white at
        // once, whether or not anything is actually sent.
        shared = 37;
        PlayerPrefs.SetInt("SHR",37);
        checkShared();
        currentActivity.Call("startActivity", intentObject);
        

    }

    public void Share()
    {
        StartCoroutine(ShareScreenShot());
    }

    /// <summary>
    /// The text colour set by checkShared serves as the unlocked state; when locked, only the
    /// ShAnim click animation plays.
    /// </summary>
    public void PlayInfinity()
    {
        checkShared();
        if (InfinityText.color == Color.white)
        {
            StartCoroutine(Fade("Infinity"));
        }
        else ShAnim.SetTrigger("Click");
    }

    void checkShared()
    {

        if (Menu.AllOpened || Menu.UnlockAll||shared == 37) InfinityText.color = Color.white;
        else InfinityText.color = Color.grey;
    }

    void Start()
    {
        shared = PlayerPrefs.GetInt("SHR");
        checkShared();
        if (Application.systemLanguage == SystemLanguage.Russian)
        {
            Header.font = ru;
            info.font = ru;
            ShareText.font = ru;
            ShareText.text = "Если Вам нравится игра, и Вы хотите новых уровней, делитесь ею с друзьями, и в игру будет добавлено 16 уровней.";
            Header.text = "Закрыто";
            info.text = "Чтобы открыть уровень, пройдите предыдущий. Также Вы можете открыть его, посмотрев рекламный ролик, или открыть все уровни.";
        }
        Application.targetFrameRate = 60;
        a = GetComponent<Animator>();
        unlocka = UnlockPanel.GetComponent<Animator>();
        float aspect = (float)Screen.width / Screen.height;
        // An aspect ratio close to 0.75, for example 1536 by 2048, shrinks the level panel to 90%
        // and lowers the slider by 65 units.
        if (aspect > 0.74f && aspect < 0.76f)
        {
            LevelPanel.localScale = new Vector3(0.9f, 0.9f, 1);
            LevelSlider.localPosition = new Vector3(LevelSlider.localPosition.x, LevelSlider.localPosition.y - 65, LevelSlider.localPosition.z);
        }
        lm = GameObject.FindGameObjectWithTag("LevelManager").GetComponent<LevelManager>();
    }
}

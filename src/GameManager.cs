/*
 * Per-level controller that measures frame rate, scales back visual effects when it stays low,
 * counts failures across retries and fires the level Animator's retry, skip and next triggers.
 * Start caches the camera, scene and LevelManager, then FPSCounter applies the effects setting and
 * starts Check, which samples fps once a second until ended is set. The static fields fails,
 * successLevels, lowfpslevels and lowfpsforAntiAnalising survive scene loads, carrying history
 * from one level load to the next. On the player's death, MakeScreenShoot renders the camera into
 * rt. Share later turns that render into a PNG and sends it through an Android ACTION_SEND intent.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System.IO;

public class GameManager : MonoBehaviour {
    public Image WatchIcon;
	/// <summary>
	/// Static count of one-second samples below 27 fps taken while fails is 0. Once it exceeds 3,
	/// Start turns antialiasing off at the beginning of later levels; it is cleared when effects
	/// get permanently disabled.
	/// </summary>
	public static int lowfpsforAntiAnalising;
    private int lowfps;
    public Text LevelName;
    public GameObject Info;
    private LevelManager lm;
    private Scene t;
    private Animator a;
    private Camera Cam;
    public float fps;
    private Texture2D screenTexture;
    private RenderTexture rt;
    /// <summary>
    /// Share builds screenTexture from rt only on its first call; later calls reuse that texture.
    /// </summary>
    private bool first = true;
    private bool ended;
    public bool tutorial;
    private bool completed;

    /// <summary>
    /// Static count of level loads where low fps switched effects off while fails was 0. When it
    /// reaches 4, effects are disabled permanently through Menu.DisableEffects and the
    /// EffectsDisable settings key.
    /// </summary>
    private static int lowfpslevels = 0;
    public void ShowInfo()
    {
        Info.SetActive(true);
    }

    /// <summary>
    /// true means eco: bloom and HDR off and the player's EcoMode on. false restores them.
    /// </summary>
    void SwitchEffects(bool active)
    {
        Cam.GetComponent<UnityStandardAssets.ImageEffects.BloomOptimized>().enabled = !active;
        Cam.hdr = !active;
        GameObject.FindGameObjectWithTag("Player").GetComponent<Player>().EcoMode(active);
    }

    IEnumerator Check()
    {
        yield return new WaitForSeconds(1);
        while (!ended)
        {

            // The first sample under 27 only turns antialiasing off and sets lowfps. A later low
            // sample in the same level, while effects are still allowed, switches effects off for
            // this level and stops checking. If Start already set lowfps to 1, the first low
            // sample goes straight to that switch.
            if (fps < 27)
            {
                if (!Menu.DisableEffects && lowfps > 0)
                {
					if (fails == 0)
						lowfpslevels++;
                    if (lowfpslevels > 3)
                    {
                        Menu.DisableEffects = true;
                        lm.SetSettingsKey("EffectsDisable", true);
						lowfpsforAntiAnalising = 0;
                    }
					SwitchEffects(true);
                    ended = true;
                    break;
                }

                Cam.GetComponent<UnityStandardAssets.ImageEffects.Antialiasing>().enabled = false;
                lowfps++;
				if (fails == 0)
					lowfpsforAntiAnalising ++;
                if (Menu.DisableEffects)
                {
                    ended = true;
                    break;
                }
            }
            
            yield return new WaitForSeconds(1);
        }
    }

    IEnumerator FPSCounter()
    {
        SwitchEffects(Menu.DisableEffects);
        StartCoroutine(Check());
        float deltaTime = 0.0f;
        while (!ended)
        {
            // Exponential moving average of frame time with weight 0.1, so steady 0.02 s frames
            // converge on fps 50. Starting from 0 makes the first readings very high, which
            // Check's one-second initial wait skips over.
            deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
            fps = 1.0f / deltaTime;
            yield return null;
        }
    }

    void OnEnable()
    {
        Player.died += MakeScreenShoot;
    }

    void OnDisable()
    {
        Player.died -= MakeScreenShoot;
    }

    IEnumerator RenderScreenShot()
    {
        // Waits 0.15 s and then for the end of the frame, renders the camera once into a new
        // screen-size RenderTexture with a 24-bit depth buffer, and resets targetTexture so normal
        // rendering resumes.
        yield return new WaitForSeconds(0.15f);
		yield return new WaitForEndOfFrame();
        rt = new RenderTexture(Screen.width, Screen.height, 24);
        Cam.targetTexture = rt;
        Cam.Render();
        Cam.targetTexture = null;
    }

    void MakeScreenShoot()
    {
        // Setting ended also stops the FPSCounter and Check loops.
        ended = true;
        StartCoroutine(RenderScreenShot());
    }

    public static int fails;
    private static int successLevels;
    public void Fail()
    {

        // fails is static, so it keeps counting through RestartLevel reloads until LoadNextLevel
        // or BackToMenu zeroes it. Outside the tutorial, the info panel opens on the 3rd, 7th,
        // 12th, 18th and 25th failure.
        fails++;
        if (tutorial)
        {
            Info.GetComponent<TutorialZone>().SwitchI();
        }
        else
        {
            if (fails == 3 || fails == 7 || fails == 12 || fails == 18 || fails == 25)
            {
                ShowInfo();
            }
        }

        a.SetTrigger("retry");
        // Applies to scenes before the last two build indices. The scene name must parse as an
        // integer n, and the IsOpen of entry n in lm.levels decides the icon: it is shown when
        // that entry is not open. Success uses entry n-1 for the same scene.
        if (t.buildIndex < SceneManager.sceneCountInBuildSettings - 2)
        {
            if (lm.levels[int.Parse(t.name)].IsOpen)
            {
                WatchIcon.enabled = false;
            }
            else
            {
                WatchIcon.enabled = true;
            }
        }


    }

    public void Skip()
    {
        // The icon's visibility doubles as the choice: when shown, skipping goes through
        // lm.WatchVideo for this level; when hidden, through the animator's skip trigger.
        SkipLevel(WatchIcon.enabled);
    }

    public void SkipLevel(bool watch)
    {
        if (watch)
        {
            lm.WatchVideo(int.Parse(t.name));
        }
        else
            a.SetTrigger("skip");
    }



    public void Success()
    {

        completed = true;
        a.SetTrigger("next");
        // Scene name minus one indexes lm.levels, so scene "5" completes entry 4.
        lm.CompleteLevel(lm.levels[int.Parse(t.name) - 1]);

    }

    public void BackToMenu()
    {
        // Returning to the menu ends both streaks, so the static counters start fresh on the next
        // level.
        fails = 0;
        successLevels = 0;
        lm.BackTomenuIterations++;
        SceneManager.LoadScene("LevelSelect");
    }

    public void LoadNextLevel()
    {
        // successLevels counts consecutive levels finished with fewer than 2 fails, and 2 or more
        // resets it. Beyond build index 5, a level that took more than 2 fails also sets
        // ThreeGamesWasPlayn.
        if (fails < 2)
        {
            successLevels++;
        }
        else
        {
            successLevels = 0;
        }
        if (fails > 2 && t.buildIndex > 5)
        {
            lm.ThreeGamesWasPlayn = true;
            successLevels = 0;
        }
        fails = 0;
        // Build index count-2 is the last regular level. Before it, the next index loads directly.
        // From it, the final scene (the one Share calls the infinity level) loads only when
        // lm.CheckOpened returns true; otherwise the level select loads.
        if (t.buildIndex != SceneManager.sceneCountInBuildSettings - 2)
        {
            lm.NextLevelIterations++;
            SceneManager.LoadScene(t.buildIndex + 1);
        }
        else
        {
            if (lm.CheckOpened())
            {
                SceneManager.LoadScene(t.buildIndex + 1);
            }
            else
            {
                SceneManager.LoadScene("LevelSelect");
            }
        }
    }

    public void RestartLevel()
    {
        SceneManager.LoadScene(t.buildIndex);
    }

    // Use this for initialization
    void Start () {
        Cam = Camera.main;
        t = SceneManager.GetActiveScene();
        // Earlier low-fps history turns antialiasing off up front. lowfps 1 means the very first
        // low sample in this level goes straight to switching effects off.
        if (lowfpsforAntiAnalising > 3)
        {
            lowfps = 1;
            Cam.GetComponent<UnityStandardAssets.ImageEffects.Antialiasing>().enabled = false;
        }
        if (Menu.Eco)
            Application.targetFrameRate = 30;
        else
            Application.targetFrameRate = 60;
        
        if (Menu.DisableEffects)
        {
            lowfpslevels = 0;
        }
        StartCoroutine(FPSCounter());
        // LightShield.activeFields is static, so it is zeroed on every level load.
        LightShield.activeFields = 0;
        lm = GameObject.FindGameObjectWithTag("LevelManager").GetComponent<LevelManager>();
        LevelName.text = t.name;
        a = GetComponent<Animator>();
    }

    public void Share()
    {
        // Reads rt, filled by RenderScreenShot after the player's death, into a mipmapped RGB24
        // texture and then destroys rt. That is why only the first Share call does this.
        if (first)
        {
            screenTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, true);
            RenderTexture.active = rt;
            screenTexture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            screenTexture.Apply();
            RenderTexture.active = null;
            Destroy(rt);
            first = false;
        }
		string share;
        // The message depends on completion and system language. For the last build index, the
        // seconds come from LevelName's current text rather than the scene name.
        if (completed) {
            if (Application.systemLanguage == SystemLanguage.Russian)
            {
                share = "Мне удалось пройти уровень " + t.name + "! Попробуй ты! #lastlight http://www.game.example/lastlight";
            }
            else
            {
                share = "Just comleted level " + t.name + "! Try it! #lastlight http://www.game.example/lastlight";
            }
        }
        else {
            if (Application.systemLanguage == SystemLanguage.Russian)
            {
                if (t.buildIndex == SceneManager.sceneCountInBuildSettings - 1)
                {
                    share = "Продержался " + LevelName.text + " секунд в infinity уровне! А ты сможешь? #lastlight http://www.game.example/lastlight";
                }
                else
                {
                    share = "Не могу пройти уровень " + t.name + "! Можешь помочь? #lastlight http://www.game.example/lastlight";
                }
            }
            else
            {
                if (t.buildIndex == SceneManager.sceneCountInBuildSettings - 1)
                {
                    share = "I withstood " + LevelName.text + " seconds in infinity level! Can you do it better? #lastlight http://www.game.example/lastlight";
                }
                else
                {
                    share = "Can`t complete level " + t.name + "! Can you help me? #lastlight http://www.game.example/lastlight";
                }
            }
        }
        byte[] dataToSave = screenTexture.EncodeToPNG();
        string destination = System.IO.Path.Combine(Application.persistentDataPath, System.DateTime.Now.ToString("yyyy-MM-dd-HHmmss") + ".png");
        File.WriteAllBytes(destination, dataToSave);
        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
        AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
        AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + destination);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), share);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), "My game news");
        intentObject.Call<AndroidJavaObject>("setType", "image/png");
        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        currentActivity.Call("startActivity", intentObject);
    }
}

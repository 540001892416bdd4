/*
 * Runs the endless level. After short delays it spawns enemies at random spawn points, up to 40,
 * and light shield pickups without limit. Each frame it deactivates enemies more than 7 units from
 * tt. It also times the run. All three coroutines end once the player's death sets s, and the
 * elapsed time rounded to tenths is then written into LName.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class InfinitySpawner : MonoBehaviour {
    public Transform tt;
    public Text LName;
    public GameObject Enemy;
    public GameObject LightShieldP;
    public Transform[] LSPosition = new Transform[4];
    public Transform[] EPosition = new Transform[4];
    private List<GameObject> Enemies = new List<GameObject>();
    private float t;
    private bool s;
    private GameManager gm;
    private int enemycount;//0-40
    private void OnEnable()
    {
        // Unless levels are unlocked, this scene only stays loaded when the stored "SHR" equals
        // 37, also in a new run that has not yet been through the level select.
        if (!Menu.AllOpened)
        {
            if (!Menu.UnlockAll)
                if (PlayerPrefs.GetInt("SHR") != 37)
                    SceneManager.LoadScene("LevelSelect");
        }
        Player.died += stop;
    }
    private void OnDisable()
    {
        Player.died -= stop;
    }
    private void stop()
    {
        // Example: t = 12.345 gives 123.45, which rounds to 123 and shows as 12.3.
        LName.text = Mathf.Round(t * 10) / 10 + "";
        s = true;
    }
    IEnumerator FindEnemies()
    {
        while (!s)
        {
            for (int i = 0; i < Enemies.Count; i++)
            {
                // Culling by distance: far enemies are deactivated and reactivated once tt comes
                // back within 7 units.
                if (Vector3.Distance(tt.position, Enemies[i].transform.position) > 7)
                {
                    Enemies[i].SetActive(false);
                }
                else
                {
                    if (!Enemies[i].activeInHierarchy)
                        Enemies[i].SetActive(true);
                }
            }
            yield return null;
        }
    }
    IEnumerator EnemySpawner()
    {
        
        yield return new WaitForSeconds(2f);
        while (enemycount < 40 && !s)
        {
            // Once more than 10 enemies exist, a measured fps below 25 stops spawning for the rest
            // of the run.
            if (gm.fps < 25 && enemycount > 10)
            {
                break;
            }
            GameObject te = Instantiate(Enemy, EPosition[Random.Range(0, EPosition.Length)].position, Enemy.transform.rotation) as GameObject;
            Enemies.Add(te);
            enemycount++;
            // The int overload of Random.Range excludes its maximum, so this wait is always 2
            // seconds; the same holds for the 4-second start delay in LSSpawner.
            yield return new WaitForSeconds(Random.Range(2, 3));
        }  
    }
    IEnumerator LSSpawner()
    {
        
        yield return new WaitForSeconds(Random.Range(4, 5));
        while (!s)
        {
            Instantiate(LightShieldP, LSPosition[Random.Range(0, LSPosition.Length)].position, LightShieldP.transform.rotation);
            // The float overload is used here, so shields come every 3 to 4.5 seconds.
            yield return new WaitForSeconds(Random.Range(3f, 4.5f));
        }
    }
    void Update()
    {
        t += Time.deltaTime;
    }
    // Use this for initialization
    void Start () {
        gm = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
        StartCoroutine(LSSpawner());
        StartCoroutine(EnemySpawner());
        StartCoroutine(FindEnemies());
        LightShield.activeFields = 0;
    }
}

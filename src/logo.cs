/*
 * Waits until Unity's splash screen has finished, then enables the Animator; load switches to the
 * Menu scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;


public class logo : MonoBehaviour
{
	public Animator a;
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(IsLoaded());
    }
    IEnumerator IsLoaded()
    {
		while(Application.isShowingSplashScreen)
		{
			yield return null;
		}
		a.enabled = true;
    }
    public void load()
    {
		SceneManager.LoadScene("Menu");
    }
}

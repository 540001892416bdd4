/*
 * Runs a settings panel that restores and saves the stick preference through SecurePlayerPrefs and
 * closes with an animation. Back triggers the panel's Close animation and waits for the length of
 * the clip playing at that moment. It then hides the panel and triggers the main menu animator.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SecPlayerPrefs;

public class Settings : MonoBehaviour {
	public Animator MenuA;
	Animator a;
	public GameObject VK;
	public GameObject UnlockAll;
	public Toggle StickT;
	public static bool useStick;
	// Use this for initialization
	void Start () {
		a = GetComponent<Animator> ();
		if (Application.systemLanguage == SystemLanguage.Russian) {
			VK.SetActive (true);

		} else {
			VK.SetActive (false);
		}
		StickT.isOn = SecurePlayerPrefs.GetBool ("useStick");

	}

	public void Back () {

		a.SetTrigger ("Close");
		StartCoroutine (Close ());
	}
	IEnumerator Close(){
		AnimatorClipInfo[] inf = a.GetCurrentAnimatorClipInfo (0);
		yield return new WaitForSeconds( inf [0].clip.length );
		gameObject.SetActive (false);
		MenuA.SetTrigger ("Close");
	}
	/// <summary>
	/// Keeps the static flag and the stored value, under the key that Start reads, in step with
	/// each other.
	/// </summary>
	public void SwitchStick(bool t){
		useStick = t;
		SecurePlayerPrefs.SetBool ("useStick", t);

	}
}

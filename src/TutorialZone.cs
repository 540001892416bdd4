/*
 * Shows a tutorial page whose text depends on TutorialForLevel, in Russian with the ru font when
 * the system language is Russian and in English otherwise. OnEnable opens the difficulty and skip
 * tips at once through SwitchI. SwitchI toggles the page and disables the tagged Player's Player
 * component while the other tips show. CloseTut turns that component back on after the close
 * animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SecPlayerPrefs;

public class TutorialZone : MonoBehaviour
{
   public enum Level
   {
		Level1,
		Level2,			//Dark souls - enemies
		Level3,			//Hide from enemies - Obstacles
		SkipInfo, 		//Info about skipping
		ChangeDifficulty,	//Change Difficulty
   }
   public GameObject TutorailPage;
   Animator a;
   public Text t;
   public Image SkipIm;
   public Level TutorialForLevel;
   public Font ru;
   public bool instructions;   
   
   void OnEnable()
   {
		//OnInit Parameters
		a = TutorailPage.GetComponent<Animator>();
		
		if(Application.systemLanguage == SystemLanguage.Russian)
		{
			t.font = ru;
		}
		
		// && binds tighter than ||, so a difficulty tip becomes the skip tip when EnemySpeed is
		// below 4 or fails exceeds 6. For example, EnemySpeed 3 shows the skip text and SkipIm
		// instead. The field keeps SkipInfo for later enables.
		if(TutorialForLevel == Level.ChangeDifficulty && Menu.EnemySpeed < 4 || TutorialForLevel == Level.ChangeDifficulty && GameManager.fails > 6)
		{
			TutorialForLevel = Level.SkipInfo;
			SkipIm.enabled = true;
		}
		if(TutorialForLevel == Level.Level2)
		{
			if(Application.systemLanguage == SystemLanguage.Russian)
					{
						t.text = "Темные души - Ваши враги. \nОни будут преследовать Вас, пока находятся на свету.";
					}
					else
					{
						t.text = "Dark souls - are Your enemies.\nThey will chase You when see.";
					}
		}else
		if(TutorialForLevel == Level.Level1)
		{
			if(Application.systemLanguage == SystemLanguage.Russian)
					{
						t.text = "Нажмите в место, куда хотите переместиться.";
					}
					else
					{
						t.text = "Touch in place,\nwhere You want to move.";
					}
		
		}else
		if(TutorialForLevel == Level.Level3)
		{
			if(Application.systemLanguage == SystemLanguage.Russian)
					{
						t.text = "Темные души быстрее Вас.\nВам нужно прятаться от них за укрытиями.";
					}
					else
					{
						t.text = "Dark souls are faster then You.\nYou need to hide from them behind obstacles.";
					}
		}else
		if(TutorialForLevel == Level.ChangeDifficulty)
		{
					if(Application.systemLanguage == SystemLanguage.Russian)
					{
						t.text = "Вы можете изменить сложность\nв настройках.";
					}
					else
					{
						t.text = "You can change difficulty\nin settings.";
					}
					SwitchI();
				
		}
		else
		if(TutorialForLevel == Level.SkipInfo)
		{
			if(Application.systemLanguage == SystemLanguage.Russian)
					{
						t.text = "Вы можете пропустить уровень,\nнажав кнопку\n";
					}
					else
					{
						t.text = "You can skip level,\npressing button\n";
					}
			SwitchI();
		}
   }
   public void SwitchI()
   {
		instructions = !instructions;
		if(instructions)
		{ 
			if(TutorialForLevel != Level.SkipInfo && TutorialForLevel != Level.ChangeDifficulty)
			{
				GameObject.FindGameObjectWithTag("Player").GetComponent<Player>().enabled = false;
			}
			TutorailPage.SetActive(true);
		}else
		{
			// Closing is skipped when the page is already hidden, so the Player component is left
			// as it is.
			if(TutorailPage.activeInHierarchy)
			{
				StartCoroutine(CloseTut());
			}
		}
		
   }
   
   IEnumerator CloseTut()
   {
		a.SetTrigger("Close");
		// Reads the clip on layer 0 in the same frame the trigger is set, then waits for that
		// clip's length before hiding the page.
		AnimatorClipInfo[] inf = a.GetCurrentAnimatorClipInfo(0);
		yield return new WaitForSeconds(inf[0].clip.length);
		TutorailPage.SetActive(false);
		if(TutorialForLevel != Level.SkipInfo && TutorialForLevel != Level.ChangeDifficulty)
		{
			GameObject.FindGameObjectWithTag("Player").GetComponent<Player>().enabled = true;
		}
   }
   
   
}

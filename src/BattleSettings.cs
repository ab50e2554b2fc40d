/*
 * Opens the settings panel on a completed click, and hides itself during the battle tutorial.
 */
using UnityEngine;

public class BattleSettings : MonoBehaviour {

	public GameObject btn;
	private bool isClicked;

	void OnMouseDown(){
		isClicked = true;
	}

	void OnMouseUp(){
		if(isClicked){
			SettingsPanel.Instance.Show(true);
		}
		isClicked = false;
	}

	void OnMouseExit(){
		// Dragging off cancels the press, so releasing elsewhere opens nothing.
		isClicked = false;
	}

	void Start () {
		if(TutorialManager.inBattleTutorial)
			gameObject.SetActive(false);
		else
			gameObject.SetActive(true);
	}
	
}

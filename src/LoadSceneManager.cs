/*
 * Loads scenes by build index in the background and picks the home scene from the user's character
 * and tutorial state. Around each load it switches the audio and shows loading progress in the
 * loading panel.
 */
using System.Collections;
using Telsalia.Gram.Tower.Framework;
using UnityEngine;

public class LoadSceneManager : ManagerBase<LoadSceneManager> {

	/// <summary>
	/// These are build indexes passed to Application.LoadLevelAsync, so they must match the scene
	/// order in the build settings.
	/// </summary>
	public static readonly int INIT = 0;
	public static readonly int CHARSELECT = 1;
	public static readonly int KNIGHT = 2;
	public static readonly int WITCH = 3;
	public static readonly int BATTLE = 4;

    public void loadScene(int level) {
		StartCoroutine(changeScene(level));
	}

    public void loadCharacterHome()
    {
        int character = UserManager.Instance().GetCharacter();
        if (character == UserManager.NOTSELECTED) {
            loadScene(CHARSELECT);
        }
        else
        {
            // A battle tutorial in progress sends the user to the battle scene instead of their
            // character's home.
            if (!TutorialManager.inBattleTutorial) {
                if (character == UserManager.KNIGHT)
                {
                    LoadSceneManager.Instance().loadScene(KNIGHT);
                }
                else if (character == UserManager.WITCH)
                {
                    LoadSceneManager.Instance().loadScene(WITCH);
                }
            }
            else {
                LoadSceneManager.Instance().loadScene(BATTLE);
            }
        }
    }
	
	IEnumerator changeScene(int scene) {
		AsyncOperation async = Application.LoadLevelAsync(scene);
		// For battle, ambient audio stays silent through the load and the battle audio is set 1.8
		// s after loading finishes; other scenes switch audio at once.
		if (scene == BATTLE) {
			Audio.Instance().silenceAmbientUntilSceneChange();
		}
		else {
			Audio.Instance().setScene(scene);
		}
		while (!async.isDone) {
			LoadingPanel.Instance.Show(async.progress);
			yield return async;
		}		
		if (async.isDone){
			if (scene == BATTLE) {
				LeanTween.delayedCall(1.8f, ()=>{
					Audio.Instance().setScene(scene);
				});
			}
			LoadingPanel.Instance.Hide();
		}
	}
}

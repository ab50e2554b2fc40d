/*
 * Shows turn messages on a flipping board and swings an indicator between up, down and middle. The
 * static showMessage queues messages, and showNextMessage shows the oldest one. A timed message
 * sets a delay flag and schedules showNextMessage again, so later messages wait their turn. An
 * untimed one (-1) leaves the queue until the next showMessage call. Every static member goes
 * through instance, so Awake must run first.
 */
using UnityEngine;
using System.Collections;
using System;

public class Board : MonoBehaviour {

	/// <summary>
	/// One queued message: text, seconds before the next one, an optional arrow target with
	/// direction, and an optional callback.
	/// </summary>
	private class Message{
		public string msg;
		public float time;
		public GameObject object2Notify;
		public TutorialArrow.DIR dir;
		public Action action;

		public Message(string msg, float time, GameObject object2Notify, TutorialArrow.DIR dir, Action action){
			this.msg = msg;
			this.time = time;
			this.object2Notify = object2Notify;
			this.dir = dir;
			this.action = action;
		}
	}

	public enum DIRECTION{UP, DOWN, MIDDLE}

	public static Board instance;
	public Light[] lights;
	public GameObject indicator;
	public GameObject tabela;
	public ParticleSystem indicatorParticle;
	public UILabel lbl;

	private int msgIndis;

	/// <summary>
	/// Index 0 is always the next message shown.
	/// </summary>
	private ArrayList messages;

	/// <summary>
	/// True while a delayedCall to showNextMessage is pending; showMessage then only enqueues.
	/// </summary>
	private bool inMessageDelay;

	internal DIRECTION currentDir = DIRECTION.MIDDLE;


	void Awake () {
		instance = this;
		messages = new ArrayList ();
	}

	void Start(){
		foreach(Light l in lights)
			l.gameObject.SetActive(false);
	}

	/// <summary>
	/// A delayedCall already scheduled still runs showNextMessage later.
	/// </summary>
	internal static void clearMessages(){
		instance.messages.Clear ();
		instance.inMessageDelay =false;
	}

	/// <summary>
	/// Example: showMessage("A", 2) then showMessage("B") shows A at once and B two seconds later.
	/// </summary>
	internal static void showMessage(string msg, float time = -1f, GameObject object2Notify = null, TutorialArrow.DIR dir = TutorialArrow.DIR.LEFT, Action action = null){
		instance.messages.Add (new Message(msg, time, object2Notify, dir, action));

		if (!instance.inMessageDelay)//not in show msg delay
			instance.showNextMessage ();

	}

	void showNextMessage(){

		// An empty queue ends the chain of delayed calls.
		if (messages == null || messages.Count == 0){
			inMessageDelay = false;
			return;
		}
		Message m = ((Message)messages [0]);
		messages.RemoveAt(0);
		string msg = m.msg;
		float time = m.time;

		// Any value other than -1, including 0, schedules the next message.
		if (time != -1f) {
			inMessageDelay = true;
			LeanTween.delayedCall (time, showNextMessage);
		} else {
			inMessageDelay = false;
		
		}
		if (m.object2Notify != null)
			TutorialManager.instance.arrow.direct (m.object2Notify, m.dir);

		if (m.action != null)
			m.action.Invoke ();


		displayMessage (msg);
	}

	static void playIndicatorSound(){
		Audio.Instance ().PlayEffect(Effect.BATTLE_TURN);
	}

	void displayMessage(string msg){
		instance.transform.rotation = Quaternion.Euler (0, 0, 0);
		setMessage(msg);
		// 990 degrees is two full turns plus 270, so the board spins while flipping.
		LeanTween.rotateX (instance.tabela, 990, 0.4f).setEase (LeanTweenType.easeOutBack);
		indicatorParticle.enableEmission = true;

		// Particles emit only for the 0.4 s length of the flip.
		LeanTween.delayedCall (0.4f, stopParticle);
	}

	public void setMessage(string msg){
		instance.lbl.text = msg;
	}

	void stopParticle(){
		indicatorParticle.enableEmission = false;
	}

	public static void changeDir(DIRECTION dir, string msg){
		instance.tabela.transform.rotation = Quaternion.Euler (0, 0, 0);

		instance.lbl.text = msg;

		// Leaving up or down first swings the indicator back to middle: -90 from up, +90 from
		// down.
		if (!isMiddle) {
			//rake rotate
			LeanTween.rotateAround (instance.indicator, Vector3.right, isUp ? -90 : 90, 0.4f).setEase (LeanTweenType.easeOutSine);
			LeanTween.rotateX (instance.tabela, 990, 0.6f).setEase (LeanTweenType.easeOutBack);

			playIndicatorSound();
		}

		// The second swing waits 0.7 s after a return swing, so down to up rotates +90 and then
		// +90.
		if (dir == DIRECTION.UP) {
			LeanTween.rotateAround (instance.indicator, Vector3.right, 90, 0.4f).setDelay (!isMiddle ? 0.7f : 0);
			LeanTween.rotateX (instance.tabela, -90, 0.6f).setDelay (!isMiddle ? 0.7f : 0);
			if(!isMiddle)
				LeanTween.delayedCall(0.7f, playIndicatorSound);
				
			}
		else {
			LeanTween.rotateAround (instance.indicator, Vector3.right, -90, 0.4f).setDelay (!isMiddle ? 0.7f : 0);
			LeanTween.rotateX (instance.tabela, -90, 0.6f).setDelay (!isMiddle ? 0.7f : 0);
			if(!isMiddle)
				LeanTween.delayedCall(0.7f, playIndicatorSound);
			}
		// currentDir is stored last, so isMiddle and isUp above describe the previous direction.
		instance.currentDir = dir;
	}


	static bool isMiddle{
		get{ return instance.currentDir == DIRECTION.MIDDLE; }
	}

	static bool isUp{
		get{ return instance.currentDir == DIRECTION.UP; }
	}

	static bool isDown{
		get{ return instance.currentDir == DIRECTION.DOWN; }
	}

}

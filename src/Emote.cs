/*
 * Connects the emote panels to the battle. Both panels get sendEmoticon as their click callback,
 * which turns an EmoticonType into a one-letter code for Battle.instance.emote. receiveEmoticon
 * decodes an incoming code and shows it on the away panel.
 */
using UnityEngine;
using System;

public class Emote : MonoBehaviour {

	public static Emote Instance;
	public GameObject HOME;
	public GameObject AWAY;
	EmoticonManager emoticonHome;
	EmoticonManager emoticonAway;

	void Awake(){
		// Whichever Emote ran Awake last becomes the shared Instance.
		Instance = this;
	}

	public void initHome(int Type, string name,int rank = -1){
		HOME.gameObject.SetActive (true);
		emoticonHome = HOME.gameObject.GetComponent<EmoticonManager> ();
		emoticonHome.init (Type, name, sendEmoticon, rank);
	}

	public void initAway(int Type, string name, int rank = -1){
		AWAY.gameObject.SetActive (true);
		emoticonAway = AWAY.gameObject.GetComponent<EmoticonManager> ();
		emoticonAway.init (Type, name, sendEmoticon, rank);
	}

	public void sendEmoticon(EmoticonType type){
		string str = getString (type);
		Battle.instance.emote (str);
	}

	public void receiveEmoticon(string i_type){
		EmoticonType type = getType (i_type);
		// initAway must have run first, because emoticonAway is null until then.
		emoticonAway.SetEmoticon (type);
	}

	private EmoticonType getType(string i_type){
		switch (i_type) {
		case "h":
			return EmoticonType.Hi;
		case "t":
			return EmoticonType.Thanks;
		case "w":
			return EmoticonType.Wellplayed;
		case "c":
			return EmoticonType.Cool;
		case "d":
			return EmoticonType.DealDmg;
		case "g":
			return EmoticonType.GetDmg;
		case "a":
			return EmoticonType.Wasted;
		// Unknown codes decode to Default, including the "def" that getString emits for Default,
		// so Default comes back as Default after encoding and decoding.
		default:
			return EmoticonType.Default;
		}
	}

	private string getString(EmoticonType i_type){
		switch (i_type) {
		case EmoticonType.Hi:
			return "h";
		case EmoticonType.Thanks:
			return "t";
		case EmoticonType.Wellplayed:
			return "w";
		case EmoticonType.Cool:
			return "c";
		case EmoticonType.DealDmg:
			return "d";
		case EmoticonType.GetDmg:
			return "g";
		case EmoticonType.Wasted:
			return "a";
		default:
			return "def";
		}
	}
}

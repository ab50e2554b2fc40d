/*
 * Sets up one clickable emoticon. init stores the click callback and fills the sprite or the
 * label. It turns the icon about z by a fixed angle per type, mirrored on the away side, and turns
 * the label 180 degrees about y with the opposite z angle. Clicking passes this object's TYPE back
 * through the callback.
 */
using UnityEngine;
using System;

public class Emoticon : MonoBehaviour {

	public EmoticonType TYPE;
	public UILabel label;
	Action<EmoticonType> callbackFunction;

	public void init(Sprite sprite, string txt, Action<EmoticonType> callback, EmoticonSide side){
		callbackFunction = callback;
		SpriteRenderer sr = null;
		if (TYPE == EmoticonType.Default) {
			sr = gameObject.GetComponent<SpriteRenderer> ();
			sr.sprite = sprite;
		}
		if (label != null) {
			label.text = txt;
		}
		// rotSide flips the sign of every angle on the away side, so there Thanks turns the object
		// by -40 on z and the label by +40.
		int rotSide = 1;
		if(side==EmoticonSide.AWAY){
			rotSide=-1;
		}
		// Default is only flipped about y on the home side. Types without a case below, such as
		// DealDmg and GetDmg, keep their rotation.
		if (TYPE == EmoticonType.Default) {
			if(side==EmoticonSide.AWAY){
				sr.transform.Rotate(new Vector3(0,0,0));
			}else{
				sr.transform.Rotate(new Vector3(0,180,0));
			}
		}else{
			switch (TYPE) {
			case EmoticonType.Hi:
				gameObject.transform.Rotate(new Vector3(0,0,12*rotSide));
				label.transform.Rotate(new Vector3(0,180,(12*rotSide)*-1));
				break;
			case EmoticonType.Thanks:
				gameObject.transform.Rotate(new Vector3(0,0,40*rotSide));
				label.transform.Rotate(new Vector3(0,180,(40*rotSide)*-1));
				break;
			case EmoticonType.Wellplayed:
				gameObject.transform.Rotate(new Vector3(0,0,90*rotSide));
				label.transform.Rotate(new Vector3(0,180,(90*rotSide)*-1));
				break;
			case EmoticonType.Cool:
				gameObject.transform.Rotate(new Vector3(0,0,140*rotSide));
				label.transform.Rotate(new Vector3(0,180,(140*rotSide)*-1));
				break;
			case EmoticonType.Wasted:
				gameObject.transform.Rotate(new Vector3(0,0,168*rotSide));
				label.transform.Rotate(new Vector3(0,180,(168*rotSide)*-1));
				break;
			}
		}
	}
	
	public void setEmoticon(Sprite s){
		SpriteRenderer DefImage = gameObject.GetComponent<SpriteRenderer> ();
		DefImage.sprite = s;
	}

	void OnMouseDown(){
		if (callbackFunction != null) {
			callbackFunction (TYPE);
		} else {
			// Reached when the object is clicked before init has supplied a callback.
			Debug.LogError("Emoticon Callback null!");
		}
	}
}

/*
 * End-turn button reached through the static instance set in Awake. Show stores a callback and
 * displays the button. A press followed by a release, without leaving the collider in between,
 * hides it and runs the callback.
 */
using UnityEngine;
using System;
using Telsalia.Gram.Tower.Framework;

public class IndicatorButton : MonoBehaviour {
    public static IndicatorButton instance;
    public UIButton btn;
    public UILabel lbl_btn;
    System.Action callbackAction;
    bool isClicked;
    void Awake(){
        instance =this;
        lbl_btn.text = ManagerBase<LocalizationMan>.Instance().GetValue("indicator_btn_end_turn");
    }
    public void Show (System.Action callback) {
        callbackAction = callback;
        gameObject.SetActive (true);
        btn.gameObject.SetActive (true);
    }
    public void Hide (){
        btn.gameObject.SetActive (false);
        gameObject.SetActive (false);
    }
    void OnMouseDown(){
        isClicked = true;
        btn.SetState (UIButtonColor.State.Pressed, true);
    }
    void OnMouseUp(){
        btn.SetState (UIButtonColor.State.Normal, true);
        // Hide runs before the callback, so the callback can call Show again.
        if (isClicked) {
            Hide ();
            if(callbackAction != null)
                callbackAction ();
        }
        isClicked = false;
    }
    void OnMouseExit(){
        isClicked = false;
        btn.SetState (UIButtonColor.State.Normal, true);
    }
}

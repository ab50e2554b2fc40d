/*
 * Draws an ice overlay that follows a Dice. Each frame it copies the dice's position and rotation
 * and scrolls the material's _Offset. freeze and release tween a _Dissolve value on each child
 * renderer toward 0 or back to 1, the value that init sets.
 */
using UnityEngine;
using Telsalia.Gram.Tower.Framework;

public class FrozenDice : MonoBehaviour {
    float offset = 0f;
    public Material material;
    bool isFreezing = false;
    Dice parentDice;
    float dissolve;
    void Start () {
    }
    public void init(Dice dice){
        this.parentDice = dice;
        setDissolve (1);
    }
    // Update is called once per frame
    void Update () {
        // Grows by 0.0002 per frame and wraps through % 1, so the scroll rate follows the frame
        // rate.
        offset += 0.0002f;
        material.SetFloat("_Offset", offset % 1);
        transform.position = parentDice.transform.position;
        transform.rotation = parentDice.transform.rotation;
    }
    /// <summary>
    /// iTween.Stop cancels any running tween, so a reversal starts from the current dissolve.
    /// isFrozen reports the new flag at once, before the 0.4 second tween ends.
    /// </summary>
    public void freeze () {
        isFreezing = true; 
        iTween.Stop (gameObject);
        iTween.ValueTo(gameObject, iTween.Hash(
            "from", dissolve,
            "to", 0,
            "onupdate", "setDissolve",
            "easetype", "easeOutCubic",
            "time", 0.4
            ));
    }
    public void release () {
        isFreezing = false;
        iTween.Stop (gameObject);
        iTween.ValueTo(gameObject, iTween.Hash(
            "from", dissolve,
            "to", 1,
            "onupdate", "setDissolve",
            "easetype", "easeOutCubic",
            "time", 0.4
            ));
    }
    public bool isFrozen () {
        return isFreezing;
    }

    public void setDissolve (float number) {
        dissolve = number;
        foreach (Transform o in transform) {
            o.gameObject.renderer.material.SetFloat ("_Dissolve", number);
        }
    }
}

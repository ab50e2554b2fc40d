/*
 * Runs a two-character picker. Start reads the stored character: if one is already stored it goes
 * straight to the home scene, otherwise it shows the picker with the knight preselected. While the
 * picker is up, Update turns clicks on either model into a selection and updates the description
 * and button texts. Each frame it also eases the spotlight and the two model tints toward the
 * chosen side. OnSelect, wired to the button in Start, stores the choice, loads the home scene and
 * sends an analytics event.
 */
using UnityEngine;
using System.Collections.Generic;
using Telsalia.Gram.Tower.Framework;

public class CharacterSelectionManager : MonoBehaviour {
    
    public GameObject root;
    public GameObject knight;
    public GameObject witch;
    public GameObject knightAnim;
    public GameObject witchAnim;
    public Light spotLight;
    public UIButton button;
    public UILabel buttonLabel;
    public UILabel label;
    public UILabel selectCharLabel;
    
    private Vector3 targetVect;
    private Color knightTargetColor;
    private Color witchTargetColor;
    /// <summary>
    /// Starts as NOTSELECTED, but Start replaces it with the stored character or with KNIGHT before
    /// the first Update, so Update's branches see a real choice from the first frame.
    /// </summary>
    private int selectedChar = UserManager.NOTSELECTED;
	
	void Update () {
        if(Input.GetMouseButtonDown(0)){
            Ray ray = Camera.main.ScreenPointToRay(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit)){
                // Models are matched through the parent of the hit collider, by name, so a hit
                // object with no parent is ignored; the early return also skips this frame's
                // easing below.
                if(hit.transform.parent == null){
                    return;
                }
                if(hit.transform.parent.name == knight.name){
                    selectedChar = UserManager.KNIGHT;
                    label.text = ManagerBase<LocalizationMan>.Instance().GetValue("character_select_desc_knight");
                    knightTargetColor = Color.white;
                    witchTargetColor = Color.gray;
                }else if(hit.transform.parent.name == witch.name){
                    selectedChar = UserManager.WITCH;
                    label.text = ManagerBase<LocalizationMan>.Instance().GetValue("character_select_desc_witch");
                    witchTargetColor = Color.white;
                    knightTargetColor = Color.gray;
                }
            }
        }
        if(selectedChar == UserManager.KNIGHT){
            // Only x changes, to -3.2 for the knight or 3.58 for the witch; y and z keep the
            // light's current values, so it slides sideways.
            targetVect = new Vector3(-3.2f, spotLight.transform.position.y, spotLight.transform.position.z);
            buttonLabel.text = ManagerBase<LocalizationMan>.Instance().GetValue("character_select_but_knight");
        }else if(selectedChar == UserManager.WITCH){
            targetVect = new Vector3(3.58f, spotLight.transform.position.y, spotLight.transform.position.z);
            buttonLabel.text = ManagerBase<LocalizationMan>.Instance().GetValue("character_select_but_witch");
        }
        
        // Lerp with t = deltaTime * 10 moves each value a fixed share of the remaining gap per
        // frame. At 60 fps that is about 17 percent, so tints and light settle within a fraction
        // of a second. At a deltaTime of 0.1 or more, t is clamped to 1 and the value snaps.
        witchAnim.renderer.material.color = Color.Lerp(witchAnim.renderer.material.color, witchTargetColor, Time.deltaTime * 10);
        knightAnim.renderer.material.color = Color.Lerp(knightAnim.renderer.material.color, knightTargetColor, Time.deltaTime * 10);
    	
        spotLight.transform.position = Vector3.Lerp(spotLight.transform.position, targetVect, Time.deltaTime* 10);
	}
    
    void Start(){
        // This local shadows the field of the same name; only the else branch copies it into the
        // field.
        int selectedChar = ManagerBase<UserManager>.Instance().GetCharacter();
        Debug.Log("Char picked is: " + selectedChar);
        if(selectedChar == UserManager.NOTSELECTED){
            root.gameObject.SetActive(true);
            this.targetVect = new Vector3(-3.2f, spotLight.transform.position.y, spotLight.transform.position.z);
            this.knightTargetColor = Color.white;
            this.witchTargetColor = Color.gray;
            this.selectedChar = UserManager.KNIGHT;
            EventDelegate.Add(button.onClick, new EventDelegate.Callback(OnSelect));
            this.label.text = ManagerBase<LocalizationMan>.Instance().GetValue("character_select_desc_knight");
            this.selectCharLabel.text = ManagerBase<LocalizationMan>.Instance().GetValue("character_select_title");
            
        }else{
            root.gameObject.SetActive(false);
            this.selectedChar = selectedChar;
            ManagerBase<LoadSceneManager>.Instance().loadCharacterHome();
        }
            
    }
    
    private void OnSelect(){
        root.gameObject.SetActive(false);
        // Only KNIGHT or WITCH are stored; the home scene still loads and the event is still sent
        // for any other value.
        if(selectedChar == UserManager.KNIGHT){
            ManagerBase<UserManager>.Instance().SetCharacter(UserManager.KNIGHT);
        }else if(selectedChar == UserManager.WITCH){
            ManagerBase<UserManager>.Instance().SetCharacter(UserManager.WITCH);
        }
        ManagerBase<LoadSceneManager>.Instance().loadCharacterHome();

        Dictionary<string, object>  customData = new Dictionary<string, object>();
        customData.Add("char", selectedChar);
        Analytics.sendEvent("select.character", customData);
    }
}

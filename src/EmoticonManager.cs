/*
 * Drives one player's emote widget in a battle. init places it near the left or right screen edge
 * by side, shows a rank badge, builds a sprite table for the character, and wires each child
 * Emoticon to OnEmoticonSelected. Tapping the default icon fans the five phrase icons out with
 * ShowEmoticons and folds them back three seconds later. Choosing a phrase sends it through the
 * callback and then shows it through SetEmoticon and Emote. The isEnabled flag and LeanTween
 * delayed calls form a cooldown, and sideMultiplier, set by setDirection, mirrors the layout for
 * the AWAY side.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Telsalia.Gram.Tower.Framework;

public class EmoticonManager : MonoBehaviour
{
    public EmoticonSide side;
    public GameObject SpeechBubble;
    public UILabel SpeechLabel;
    public GameObject EmoticonDefault;
    public GameObject EmoticonHi;
    public GameObject EmoticonThanks;
    public GameObject EmoticonWellPlayed;
    public GameObject EmoticonCool;
    public GameObject EmoticonWasted;
    public UILabel playerName;
    public Sprite Bubble;

    public GameObject Frame;

    public UISprite rankingBadge;
    public UILabel rankingLabel;

    /// <summary>
    /// Cleared by Emote and set again five seconds after SetDefault runs. While it is false, local
    /// selections are ignored, so an emote blocks the next local pick for 2.5 + 5 = 7.5 seconds.
    /// </summary>
    private bool isEnabled = true;

    /// <summary>
    /// Resting scale for the icons, the frame and the speech bubble. It also multiplies every
    /// fan-out offset in ShowEmoticons.
    /// </summary>
    private Vector3 scalingValue = new Vector3(0.8f, 0.8f, 0.8f);
    EmoticonSide emoticonSide;

    public Sprite Knight_EmoticonDefault;
    public Sprite Knight_EmoticonHi;
    public Sprite Knight_EmoticonThanks;
    public Sprite Knight_EmoticonWellPlayed;
    public Sprite Knight_EmoticonCool;
    public Sprite Knight_EmoticonWasted;
    public Sprite Knight_EmoticonDealDmg;
    public Sprite Knight_EmoticonGetDmg;
    public Sprite Witch_EmoticonDefault;
    public Sprite Witch_EmoticonHi;
    public Sprite Witch_EmoticonThanks;
    public Sprite Witch_EmoticonWellPlayed;
    public Sprite Witch_EmoticonCool;
    public Sprite Witch_EmoticonWasted;
    public Sprite Witch_EmoticonDealDmg;
    public Sprite Witch_EmoticonGetDmg;

    /// <summary>
    /// Fan-out offsets from the default icon. x is mirrored by sideMultiplier. y is added to z for
    /// Hi and Thanks and subtracted for Well Played, Cool and Wasted. Both are scaled by
    /// localScaleVal and scalingValue.x.
    /// </summary>
    private Vector2 emotHiPos = new Vector2(0.5f, 4.5f);
    private Vector2 emotThanksPos = new Vector2(2f, 2.5f);
    private Vector2 emotWellPlayedPos = new Vector2(2.5f, 0f);
    private Vector2 emotCoolPos = new Vector2(2f, 2.5f);
    private Vector2 emotWastedPos = new Vector2(0.5f, 4.5f);

    /// <summary>
    /// Sprites for this player's character, keyed by emote type. It is filled by init and read by
    /// Emote and SetDefault.
    /// </summary>
    private Dictionary<EmoticonType, Sprite> imageDictionary;

    /// <summary>
    /// Stays 0 until setDirection first runs, which lets setDirection orient the speech bubble only
    /// once. After that it is 1 for HOME and -1 for AWAY.
    /// </summary>
    private int sideMultiplier;
    /// <summary>
    /// The widget's own local x scale, captured in init. It sizes both the x and z offsets of the
    /// bubble and the icons.
    /// </summary>
    private float localScaleVal;
    /// <summary>
    /// Callback handed to init. It receives each non-default emote the local player picks.
    /// </summary>
    Action<EmoticonType> SendEmote;

    /// <summary>
    /// World points at the bottom-left and bottom-right of the viewport, 3.05 units from the
    /// camera, computed in init.
    /// </summary>
    private Vector3 left;
    private Vector3 right;

    /// <summary>
    /// Type must equal UserManager.KNIGHT or UserManager.WITCH. Otherwise imageDictionary stays
    /// empty and the Default lookup further down throws KeyNotFoundException. A rank of -1 hides
    /// the badge and the label.
    /// </summary>
    public void init(int Type, string name, Action<EmoticonType> callback, int rank)
    {

        left = Camera.main.ViewportToWorldPoint(new Vector3(0, 0, 3.05f));
        right = Camera.main.ViewportToWorldPoint(new Vector3(1, 0, 3.05f));

        // AWAY sits 0.15 inside the left edge and any other side 0.15 inside the right edge. The
        // edge x values are used as local x.
        if (side == EmoticonSide.AWAY)
        {
            gameObject.transform.localPosition = new Vector3(left.x + 0.15f, 1.5f, 0.44f);
        }
        else
        {
            gameObject.transform.localPosition = new Vector3(right.x - 0.15f, 1.5f, -0.37f);
        }

        if (rank == -1)
        {
            rankingBadge.gameObject.SetActive(false);
            rankingLabel.gameObject.SetActive(false);
        }
        else
        {
            rankingBadge.gameObject.SetActive(true);
            rankingLabel.gameObject.SetActive(true);
            // Five ranks share one badge. Rank 12 gives 12 / 5 = 2, which is Iron. Ranks 0 to 4
            // give Gold, and rank 25 and above fall to the default Wood.
            rankingBadge.spriteName = getBadge(rank/5);
            rankingLabel.text = "" + rank;
        }

        LeanTween.scale(EmoticonDefault, scalingValue, 0.1f);
        LeanTween.scale(Frame, scalingValue, 0.1f);

        imageDictionary = new Dictionary<EmoticonType, Sprite>();
        // The bubble is activated at zero scale, so it stays invisible until ShowBubble tweens it
        // up.
        SpeechBubble.transform.localScale = Vector3.zero;
        SpeechBubble.gameObject.SetActive(true);
        EmoticonDefault.gameObject.SetActive(true);
        EmoticonHi.gameObject.SetActive(true);
        EmoticonThanks.gameObject.SetActive(true);
        EmoticonWellPlayed.gameObject.SetActive(true);
        EmoticonCool.gameObject.SetActive(true);
        EmoticonWasted.gameObject.SetActive(true);

        SendEmote = callback;

        // Read after positioning. Only the x component is kept and used for every offset.
        localScaleVal = gameObject.transform.localScale.x;

        // Copied before the Emoticon children are initialised, because each child receives the
        // side.
        emoticonSide = side;
        playerName.text = name;

        if (Type == global::UserManager.KNIGHT)
        {
            imageDictionary.Add(EmoticonType.Default, Knight_EmoticonDefault);
            imageDictionary.Add(EmoticonType.Hi, Knight_EmoticonHi);
            imageDictionary.Add(EmoticonType.Thanks, Knight_EmoticonThanks);
            imageDictionary.Add(EmoticonType.Wellplayed, Knight_EmoticonWellPlayed);
            imageDictionary.Add(EmoticonType.Cool, Knight_EmoticonCool);
            imageDictionary.Add(EmoticonType.Wasted, Knight_EmoticonWasted);
            imageDictionary.Add(EmoticonType.DealDmg, Knight_EmoticonDealDmg);
            imageDictionary.Add(EmoticonType.GetDmg, Knight_EmoticonGetDmg);
        }
        else if (Type == global::UserManager.WITCH)
        {
            imageDictionary.Add(EmoticonType.Default, Witch_EmoticonDefault);
            imageDictionary.Add(EmoticonType.Hi, Witch_EmoticonHi);
            imageDictionary.Add(EmoticonType.Thanks, Witch_EmoticonThanks);
            imageDictionary.Add(EmoticonType.Wellplayed, Witch_EmoticonWellPlayed);
            imageDictionary.Add(EmoticonType.Cool, Witch_EmoticonCool);
            imageDictionary.Add(EmoticonType.Wasted, Witch_EmoticonWasted);
            imageDictionary.Add(EmoticonType.DealDmg, Witch_EmoticonDealDmg);
            imageDictionary.Add(EmoticonType.GetDmg, Witch_EmoticonGetDmg);
        }

        // The default icon shows the character sprite with no text. The five phrase icons share
        // the Bubble sprite with their localized phrase. All six report taps to
        // OnEmoticonSelected.
        EmoticonDefault.GetComponent<Emoticon>().init(imageDictionary[EmoticonType.Default], "", OnEmoticonSelected, emoticonSide);
        EmoticonHi.GetComponent<Emoticon>().init(Bubble, ManagerBase<LocalizationMan>.Instance().GetValue("emote_hi"), OnEmoticonSelected, emoticonSide);
        EmoticonThanks.GetComponent<Emoticon>().init(Bubble, ManagerBase<LocalizationMan>.Instance().GetValue("emote_thanks"), OnEmoticonSelected, emoticonSide);
        EmoticonWellPlayed.GetComponent<Emoticon>().init(Bubble, ManagerBase<LocalizationMan>.Instance().GetValue("emote_wellplayed"), OnEmoticonSelected, emoticonSide);
        EmoticonCool.GetComponent<Emoticon>().init(Bubble, ManagerBase<LocalizationMan>.Instance().GetValue("emote_cool"), OnEmoticonSelected, emoticonSide);
        EmoticonWasted.GetComponent<Emoticon>().init(Bubble, ManagerBase<LocalizationMan>.Instance().GetValue("emote_wasted"), OnEmoticonSelected, emoticonSide);

        // Starts with the phrase icons shrunk to zero and pulled onto the default icon.
        HideEmoticons();
    }


    /// <summary>
    /// Only the HOME widget reacts to taps, and only outside the cooldown. Default opens the menu
    /// locally and is never sent. Any other type goes to the callback first and is then shown
    /// through SetEmoticon.
    /// </summary>
    void OnEmoticonSelected(EmoticonType type)
    {
        if (emoticonSide == EmoticonSide.AWAY) return;
        if (!isEnabled) return;

        if (type != EmoticonType.Default)
        {
            SendEmote(type);
        }

        SetEmoticon(type);
    }

    /// <summary>
    /// The popup sound plays on every call. If Hi is already wider than 0.1, the menu counts as
    /// open and nothing else happens. Otherwise each phrase icon grows and moves out from the
    /// default icon. With localScaleVal 1, Hi on the HOME side lands 0.5 × 1 × 0.8 = 0.4 to the
    /// left and 4.5 × 0.8 = 3.6 forward in z; on the AWAY side, sideMultiplier -1 moves it 0.4 to
    /// the right instead.
    /// </summary>
    void ShowEmoticons()
    {
        Audio.Instance().PlayEffect(Effect.UI_BATTLE_EMOTICON_POPUP);

        if (EmoticonHi.transform.localScale.x > 0.1f) return;

        LeanTween.scale(EmoticonHi, scalingValue, 0.2f).setEase(LeanTweenType.easeInBack);
        LeanTween.scale(EmoticonThanks, scalingValue, 0.2f).setEase(LeanTweenType.easeInBack);
        LeanTween.scale(EmoticonWellPlayed, scalingValue, 0.2f).setEase(LeanTweenType.easeInBack);
        LeanTween.scale(EmoticonCool, scalingValue, 0.2f).setEase(LeanTweenType.easeInBack);
        LeanTween.scale(EmoticonWasted, scalingValue, 0.2f).setEase(LeanTweenType.easeInBack);
        // Must run before the moves so that sideMultiplier is set. On the first opening it would
        // still be 0 and would collapse every x offset.
        setDirection();
        LeanTween.move(EmoticonHi, new Vector3(EmoticonDefault.transform.position.x - (emotHiPos.x * localScaleVal * scalingValue.x) * sideMultiplier, EmoticonDefault.transform.position.y, EmoticonDefault.transform.position.z + emotHiPos.y * scalingValue.x * localScaleVal), 0.2f);
        LeanTween.move(EmoticonThanks, new Vector3(EmoticonDefault.transform.position.x - (emotThanksPos.x * localScaleVal * scalingValue.x) * sideMultiplier, EmoticonDefault.transform.position.y, EmoticonDefault.transform.position.z + emotThanksPos.y * scalingValue.x * localScaleVal), 0.2f);
        LeanTween.move(EmoticonWellPlayed, new Vector3(EmoticonDefault.transform.position.x - (emotWellPlayedPos.x * localScaleVal * scalingValue.x) * sideMultiplier, EmoticonDefault.transform.position.y, EmoticonDefault.transform.position.z - emotWellPlayedPos.y * scalingValue.x * localScaleVal), 0.2f);
        LeanTween.move(EmoticonCool, new Vector3(EmoticonDefault.transform.position.x - (emotCoolPos.x * localScaleVal * scalingValue.x) * sideMultiplier, EmoticonDefault.transform.position.y, EmoticonDefault.transform.position.z - emotCoolPos.y * scalingValue.x * localScaleVal), 0.2f);
        LeanTween.move(EmoticonWasted, new Vector3(EmoticonDefault.transform.position.x - (emotWastedPos.x * localScaleVal * scalingValue.x) * sideMultiplier, EmoticonDefault.transform.position.y, EmoticonDefault.transform.position.z - emotWastedPos.y * scalingValue.x * localScaleVal), 0.2f);

        // Each opening schedules its own hide three seconds later, whether or not a phrase is
        // chosen.
        LeanTween.delayedCall(3, HideEmoticons);
    }

    /// <summary>
    /// Shrinks the phrase icons to zero and moves them back onto the default icon's current
    /// position, so the next ShowEmoticons starts from there.
    /// </summary>
    void HideEmoticons()
    {
        LeanTween.scale(EmoticonHi, Vector3.zero, 0.2f).setEase(LeanTweenType.easeOutBack);
        LeanTween.scale(EmoticonThanks, Vector3.zero, 0.2f).setEase(LeanTweenType.easeOutBack);
        LeanTween.scale(EmoticonWellPlayed, Vector3.zero, 0.2f).setEase(LeanTweenType.easeOutBack);
        LeanTween.scale(EmoticonCool, Vector3.zero, 0.2f).setEase(LeanTweenType.easeOutBack);
        LeanTween.scale(EmoticonWasted, Vector3.zero, 0.2f).setEase(LeanTweenType.easeOutBack);
        LeanTween.move(EmoticonHi, new Vector3(EmoticonDefault.transform.position.x, EmoticonDefault.transform.position.y, EmoticonDefault.transform.position.z), 0.2f);
        LeanTween.move(EmoticonThanks, new Vector3(EmoticonDefault.transform.position.x, EmoticonDefault.transform.position.y, EmoticonDefault.transform.position.z), 0.2f);
        LeanTween.move(EmoticonWellPlayed, new Vector3(EmoticonDefault.transform.position.x, EmoticonDefault.transform.position.y, EmoticonDefault.transform.position.z), 0.2f);
        LeanTween.move(EmoticonCool, new Vector3(EmoticonDefault.transform.position.x, EmoticonDefault.transform.position.y, EmoticonDefault.transform.position.z), 0.2f);
        LeanTween.move(EmoticonWasted, new Vector3(EmoticonDefault.transform.position.x, EmoticonDefault.transform.position.y, EmoticonDefault.transform.position.z), 0.2f);
    }

    /// <summary>
    /// Entry point for both local and outside calls. It does not check isEnabled, so an outside
    /// call is shown even during the cooldown. Default only opens the menu. Every other case looks
    /// up its localization key and hands the text to Emote.
    /// </summary>
    public void SetEmoticon(EmoticonType type)
    {   
        switch (type)
        {
            case EmoticonType.Default:
                ShowEmoticons();
                break;

            case EmoticonType.Hi:
                Emote(type, ManagerBase<LocalizationMan>.Instance().GetValue("emote_hi"));
                break;

            case EmoticonType.Thanks:
                Emote(type, ManagerBase<LocalizationMan>.Instance().GetValue("emote_thanks"));
                break;

            case EmoticonType.Wellplayed:
                Emote(type, ManagerBase<LocalizationMan>.Instance().GetValue("emote_wellplayed"));
                break;

            case EmoticonType.Cool:
                Emote(type, ManagerBase<LocalizationMan>.Instance().GetValue("emote_cool"));
                break;

            case EmoticonType.Wasted:
                Emote(type, ManagerBase<LocalizationMan>.Instance().GetValue("emote_wasted"));
                break;

            case EmoticonType.DealDmg:
                Emote(type, ManagerBase<LocalizationMan>.Instance().GetValue("emote_dealDmg"));
                break;

            case EmoticonType.GetDmg:
                Emote(type, ManagerBase<LocalizationMan>.Instance().GetValue("emote_getDmg"));
                break;
        }
    }

    /// <summary>
    /// Blocks further local picks, folds the menu, swaps the default icon to the emote's sprite and
    /// opens the speech bubble with the text. It then enlarges the icon and frame to 1.3 and plays
    /// the popup sound when the frame tween ends. SetDefault undoes all of this 2.5 seconds later.
    /// </summary>
    void Emote(EmoticonType type, String str)
    {
        // Called first so the bubble is placed beside the icon on the correct side before
        // ShowBubble grows it.
        setDirection();

        isEnabled = false;
        HideEmoticons();
        // The type must be a key of imageDictionary, which init fills with all eight types for a
        // known character.
        EmoticonDefault.GetComponent<Emoticon>().setEmoticon(imageDictionary[type]);
        ShowBubble(str);

        LeanTween.scale(EmoticonDefault, new Vector3(1.3f, 1.3f, 1.3f), 0.1f);
        LeanTween.scale(Frame, new Vector3(1.3f, 1.3f, 1.3f), 0.1f).setOnComplete(delegate() {
            Audio.Instance().PlayEffect(Effect.UI_BATTLE_EMOTICON_POPUP);
        });
        
        LeanTween.delayedCall(2.5f, SetDefault);
    }

    /// <summary>
    /// Places the speech bubble 2 × localScaleVal forward in z, and 2 × localScaleVal to the right
    /// of the icon for AWAY or to the left for HOME. The bubble and its label are turned only while
    /// sideMultiplier is still 0, that is on the first call. AWAY spins them 180 degrees about y;
    /// HOME resets them to no rotation.
    /// </summary>
    void setDirection()
    {
        if (emoticonSide == EmoticonSide.AWAY)
        {
            SpeechBubble.transform.position = new Vector3(EmoticonDefault.transform.position.x + 2 * localScaleVal, EmoticonDefault.transform.position.y, EmoticonDefault.transform.position.z + 2 * localScaleVal);
            if (sideMultiplier == 0) {
                SpeechBubble.transform.Rotate(new Vector3(0, 180, 0));
                SpeechLabel.transform.Rotate(new Vector3(0, 180, 0));
            }
            sideMultiplier = -1;
        }
        else
        {
            SpeechBubble.transform.position = new Vector3(EmoticonDefault.transform.position.x - 2 * localScaleVal, EmoticonDefault.transform.position.y, EmoticonDefault.transform.position.z + 2 * localScaleVal);
            if (sideMultiplier == 0) {
                SpeechBubble.transform.rotation = Quaternion.identity;
                SpeechLabel.transform.rotation = Quaternion.identity;
            }
            sideMultiplier = 1;
        }
    }

    /// <summary>
    /// Restores the resting scale and the default sprite, and shrinks the bubble only when it is
    /// more than half grown. Local picks are re-enabled five seconds later.
    /// </summary>
    void SetDefault()
    {
        LeanTween.scale(EmoticonDefault, scalingValue, 0.1f);
        LeanTween.scale(Frame, scalingValue, 0.1f);
        EmoticonDefault.GetComponent<Emoticon>().setEmoticon(imageDictionary[EmoticonType.Default]);

        if(SpeechBubble.transform.localScale.x > 0.5) LeanTween.scale(SpeechBubble, Vector3.zero, 0.2f).setEase(LeanTweenType.easeOutBounce);
        LeanTween.delayedCall(5, delegate()
        {
            isEnabled = true;
        });
    }

    /// <summary>
    /// Grows the bubble to scalingValue with a bounce; the text is set at once rather than at the
    /// end of the tween.
    /// </summary>
    private void ShowBubble(String str)
    {
        LeanTween.scale(SpeechBubble, scalingValue, 0.2f).setEase(LeanTweenType.easeOutBounce);
        SpeechLabel.text = str;
    }

    /// <summary>
    /// Maps a badge level to a sprite name. Any level outside 0 to 4 yields Wood.
    /// </summary>
    private string getBadge(int level)
    {
        switch (level)
        {
            case 4:
                return "Tower-Rank-Badges-Wood";
            case 3:
                return "Tower-Rank-Badges-Bronze";
            case 2:
                return "Tower-Rank-Badges-Iron";
            case 1:
                return "Tower-Rank-Badges-Silver";
            case 0:
                return "Tower-Rank-Badges-Gold";
            default:
                return "Tower-Rank-Badges-Wood";
        }
    }
}

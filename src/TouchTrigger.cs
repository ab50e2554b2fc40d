/*
 * Turns a touch on a scene object into one tower action, chosen in the inspector through ACTION.
 * OnTouch sends the touch to the normal handler, or, while the tower tutorial runs, to a tutorial
 * handler that acts only at the matching tutorial step and then pings the tutorial manager. Most
 * actions play a sound, open a singleton panel and start a work animation. Enchant actions go
 * through craftAction, which either finishes a pending craft or opens the craft panel.
 * PlayAnimation actions count touches in touchCount, a field that both handlers share.
 */
using UnityEngine;
using Telsalia.Gram.Tower.Animation;
using Telsalia.Gram.Tower.Framework;

public class TouchTrigger : MonoBehaviour
{
	/// <summary>
	/// Picks the switch branch in both handlers; a type without a branch only logs the object's
	/// name.
	/// </summary>
	public TriggerType ACTION;
	public AnimationClip clip;					/// For `ACTION== TriggerType.PlayAnimation` action
	/// <summary>
	/// Checked after the increment, so 0 and 1 also play on every touch. With 3, the first and
	/// second touches only count, and the third plays the clip and resets the count to 0.
	/// </summary>
	public int playAfterTouchCount = -1;										/// A `PlayAnimation` action only plays once every N touches (-1 plays on every touch)
	/// <summary>
	/// Touches since the clip last started; it is reset only when the clip is played.
	/// </summary>
	private int touchCount;
	
	/// <summary>
	/// Reads the tutorial flag on every touch, so the same object changes behaviour as soon as the
	/// flag changes.
	/// </summary>
	public void OnTouch()
	{
		if(!TutorialManager.inTowerTutorial)
		{
			OnActualClick();
		}
		else
		{
			OnTutorialClick();
		}
	}
	
	private void OnActualClick()
	{
		switch(ACTION)
		{
			case TriggerType.Profile:
				Audio.Instance().PlayEffect(Effect.UI_MENU_PROFILE);
				ProfilePanel.Instance.Show();
				AnimationsManager.Instance.setAnimation(global::Telsalia.Gram.Tower.Animation.EnumAnimation.ANIM_WORK, 3, AnimationsManager.animationPositions.PROFILE, true);
				break;
			
			case TriggerType.Battle:
				// The knight gets its own sound; any other character gets the witch sound.
				if(ManagerBase<UserManager>.Instance().GetCharacter() == UserManager.KNIGHT){
					Audio.Instance().PlayEffect(Effect.UI_MENU_BATTLEPANEL_KNIGHT);
				}else{
					Audio.Instance().PlayEffect(Effect.UI_MENU_BATTLEPANEL_WITCH);
				}
				BattleSelectionPanel.Instance.show();
				AnimationsManager.Instance.setAnimation(global::Telsalia.Gram.Tower.Animation.EnumAnimation.ANIM_WORK, 2, AnimationsManager.animationPositions.BATTLE, true);
				break;
			
			case TriggerType.EnchantFable:
				craftAction("FABLE");
				AnimationsManager.Instance.setAnimation(global::Telsalia.Gram.Tower.Animation.EnumAnimation.ANIM_WORK, 4, AnimationsManager.animationPositions.CRAFT_FABLE, true);
				break;
			
			case TriggerType.EnchantGreek:
				craftAction("GREEK");
				AnimationsManager.Instance.setAnimation(global::Telsalia.Gram.Tower.Animation.EnumAnimation.ANIM_WORK, 4, AnimationsManager.animationPositions.CRAFT_GREEK, true);
				break;
			
			case TriggerType.Shop:
				ShopPanel.Instance.Show();
				AnimationsManager.Instance.setAnimation(global::Telsalia.Gram.Tower.Animation.EnumAnimation.ANIM_WORK, 1, AnimationsManager.animationPositions.SHOP, true);
				break;
			
			case TriggerType.Disenchant:
				Audio.Instance().PlayEffect(Effect.CLICK);
				// Fable disenchanting opens directly, without the floor-status check that the
				// Greek branch below makes.
				DisenchantPanel.Instance.Show(ManagerBase<DeckManager>.Instance().GetCardsByType("FABLE"));
				break;
			
			case TriggerType.DisenchantGreek:
				Audio.Instance().PlayEffect(Effect.CLICK);
				// A null floor status for GREEK means only the click sound and a "floor locked"
				// log happen, and no panel opens.
				if(ManagerBase<CraftManager>.Instance().getCraftingFloorStatus("GREEK") == null){
					print("floor locked");
				}else{
					DisenchantPanel.Instance.Show(ManagerBase<DeckManager>.Instance().GetCardsByType("GREEK"));
				}
				break;
			
			case TriggerType.DeckManage:
				if(ManagerBase<UserManager>.Instance().GetCharacter() == UserManager.KNIGHT){
					Audio.Instance().PlayEffect(Effect.UI_MENU_PICKMEMORY_KNIGHT);
				}else{
					Audio.Instance().PlayEffect(Effect.UI_MENU_PICKMEMORY_WITCH);
				}
				DeckManagementPanel.Instance.Show(ManagerBase<DeckManager>.Instance().GetCards());
				AnimationsManager.Instance.setAnimation(global::Telsalia.Gram.Tower.Animation.EnumAnimation.ANIM_WORK, 3, AnimationsManager.animationPositions.BATTLE, true);
				break;
			
			case TriggerType.Social:
				Audio.Instance().PlayEffect(Effect.UI_MENU_FRIENDS);
				SocialPanel.Instance.Show();
				AnimationsManager.Instance.setAnimation(global::Telsalia.Gram.Tower.Animation.EnumAnimation.ANIM_WORK, 3, AnimationsManager.animationPositions.SOCIAL, true);
				break;
			
			case TriggerType.PlayAnimation:
				Audio.Instance().PlayEffect(Effect.CLICK);
				
				// When nothing is playing, the clip starts once the touch threshold is reached.
				if(!animation.isPlaying) {
					touchCount ++;
					
					if(playAfterTouchCount == -1 || touchCount >= playAfterTouchCount)
					{
						animation.Play(clip.name);
						touchCount = 0;
					}
				}else {
					touchCount ++;
					
					if(playAfterTouchCount == -1 || touchCount >= playAfterTouchCount)
					{
						// Keeps the name of the last enabled state it finds, which is taken as the
						// clip now playing.
						string s = string.Empty;
						foreach(AnimationState state in animation) {
							if(state.enabled)
								s = state.name;
						}
						
						// The wanted clip is already running, so the touch is dropped. touchCount
						// is not reset, so the first touch after it ends meets the threshold at
						// once.
						if(s == clip.name)
							return;
						
						// animation.clip is the component's default clip. Stopping everything,
						// playing the triggered clip and then queueing the default one makes the
						// object return to the default after the triggered clip finishes.
						string current = animation.clip.name;
						
						animation.Stop();
						animation.Play(clip.name);
						animation.PlayQueued(current);
						touchCount = 0;
					}
				}
				break;
				
			case TriggerType.CloseRewardPanel:
				Audio.Instance().PlayEffect(Effect.CLICK);
				RewardsView.Instance.Close();
				break;
				
				case TriggerType.RankBadge:
				Audio.Instance().PlayEffect(Effect.CLICK);
				RankDescPanel.Instance.Show();
				break;
				
				
			default:
				Debug.Log("Touched:" + gameObject.name);
				break;
		}
		
	}
	
	/// <summary>
	/// Each branch acts only at one tutorial step, and at any other step the touch does nothing.
	/// Actions with no branch here, such as Profile, Shop, Social or RankBadge, only log the
	/// object's name.
	/// </summary>
	private void OnTutorialClick()
	{
		switch(ACTION)
		{
			case TriggerType.Battle:
				if(TutorialManager.getStep() == TutorialManager.Step.GOTO_BATTLE){
					if(ManagerBase<UserManager>.Instance().GetCharacter() == UserManager.KNIGHT){
						Audio.Instance().PlayEffect(Effect.UI_MENU_BATTLEPANEL_KNIGHT);
					}else{
						Audio.Instance().PlayEffect(Effect.UI_MENU_BATTLEPANEL_WITCH);
					}
					BattleSelectionPanel.Instance.show();
					AnimationsManager.Instance.setAnimation(global::Telsalia.Gram.Tower.Animation.EnumAnimation.ANIM_WORK, 3, AnimationsManager.animationPositions.BATTLE, true);
					// Both pings are sent after the battle panel is shown, with PANEL_OPEN first
					// and GOTO_BATTLE second.
					TutorialManager.ping(TutorialManager.Ping.PANEL_OPEN);
					TutorialManager.ping(TutorialManager.Ping.GOTO_BATTLE);
				}
			break;
			case TriggerType.EnchantFable:
				if(TutorialManager.getStep() == TutorialManager.Step.ENCHANT){
					craftAction("FABLE");
					AnimationsManager.Instance.setAnimation(global::Telsalia.Gram.Tower.Animation.EnumAnimation.ANIM_WORK, 3, AnimationsManager.animationPositions.CRAFT_FABLE, true);
					TutorialManager.ping(TutorialManager.Ping.PANEL_OPEN);
				}
			break;
			
			case TriggerType.Disenchant:
				if(TutorialManager.getStep() == TutorialManager.Step.TOWER_START){
					Audio.Instance().PlayEffect(Effect.CLICK);
					// At this tutorial step the disenchant panel gets the whole card list rather
					// than the cards of one type.
					DisenchantPanel.Instance.Show(ManagerBase<DeckManager>.Instance().GetCards());
					TutorialManager.ping(TutorialManager.Ping.PANEL_OPEN);
				}
			break;
			
			case TriggerType.DeckManage:
				if(TutorialManager.getStep() == TutorialManager.Step.DECK_MANAGEMENT) {
					if(ManagerBase<UserManager>.Instance().GetCharacter() == UserManager.KNIGHT){
						Audio.Instance().PlayEffect(Effect.UI_MENU_PICKMEMORY_KNIGHT);
					}else{
						Audio.Instance().PlayEffect(Effect.UI_MENU_PICKMEMORY_WITCH);
					}
					DeckManagementPanel.Instance.Show(ManagerBase<DeckManager>.Instance().GetCards());
					AnimationsManager.Instance.setAnimation(global::Telsalia.Gram.Tower.Animation.EnumAnimation.ANIM_WORK, 3, AnimationsManager.animationPositions.BATTLE, true);
					TutorialManager.ping(TutorialManager.Ping.PANEL_OPEN);
				}
			break;
			
			// Same touch counting as in the normal handler, sharing the same touchCount, so
			// touches made during and after the tutorial add up.
			case TriggerType.PlayAnimation:
				Audio.Instance().PlayEffect(Effect.CLICK);
				
				if(!animation.isPlaying) {
					touchCount ++;
					
					if(playAfterTouchCount == -1 || touchCount >= playAfterTouchCount)
					{
						animation.Play(clip.name);
						touchCount = 0;
					}
				}else {
					touchCount ++;
					
					if(playAfterTouchCount == -1 || touchCount >= playAfterTouchCount)
					{
						string s = string.Empty;
						foreach(AnimationState state in animation) {
							if(state.enabled)
								s = state.name;
						}
						
						if(s == clip.name)
							return;
						
						string current = animation.clip.name;
						
						animation.Stop();
						animation.Play(clip.name);
						animation.PlayQueued(current);
						touchCount = 0;
					}
				}
				break;
				
			case TriggerType.CloseRewardPanel:
				Audio.Instance().PlayEffect(Effect.CLICK);
				RewardsView.Instance.Close();
				break;
				
			default:
				Debug.Log("Touched in tutorial:" + gameObject.name);
				break;
		}
	}
	
	/// <summary>
	/// Uses the floor status for the given type. A null status only logs "floor locked". A craft
	/// target level above zero completes the pending craft straight away without opening a panel.
	/// Any other status plays a click and opens the craft panel for that type. The status is
	/// fetched again for the level check rather than kept.
	/// </summary>
	void craftAction(string type){
		if(ManagerBase<CraftManager>.Instance().getCraftingFloorStatus(type) == null){
			print("floor locked");
		}else if(ManagerBase<CraftManager>.Instance().getCraftingFloorStatus(type).m_craftTargetLevel > 0){
			ManagerBase<CraftManager>.Instance().CompleteCardCraft(type);
		}else{
			Audio.Instance().PlayEffect(Effect.CLICK);
			CraftPanel.Instance.Show(type);
		}
	}
}

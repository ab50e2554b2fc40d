/*
 * Manages crafting floors keyed by card type: starting a timed craft, completing it with a locally
 * rolled card, paying salt to finish early, and disenchanting cards. The floor map is read from
 * the context's user data on construction and on every context reset. After each successful server
 * response it is written back through updateCraft. Craft, completion, salt finish and disenchant
 * check local state first, send a request, and apply the server's result in a response callback;
 * failed requests share one handler that offers a resync. Card type, level adjustment,
 * multipliers, artwork, skills and dice are all rolled from one shared static generator.
 */
using System;
using System.Collections.Generic;
using Telsalia.Gram.Tower.Framework;
using Telsalia.Gram.Tower.Framework.ComLayer;
using Telsalia.Gram.Tower.Framework.ComLayer.Lib;
using Telsalia.Gram.Tower.Framework.Data;
using Telsalia.Gram.Tower.Framework.StaticData;
using Telsalia.Gram.Tower.Framework.Tools;
using UnityEngine;
using Requests;
using Time = Telsalia.Gram.Tower.Framework.Tools.Time;

public class CraftManager : ManagerBase<CraftManager> {

    public const string FABLE = "FABLE";
	public const string GREEK = "GREEK";
	public const string COMMON = "COMMON";
	/// <summary>
	/// One day in milliseconds (86,400,000), matching the millisecond timestamps from
	/// Time.CurrentTimeInMillis and the profile registration time compared against it.
	/// </summary>
	private const long HRS_24 = 24 * 60 * 60 * 1000;
	/// <summary>
	/// Type key of the floor whose salt-finish prompt is open; set by CompleteCardCraft and read by
	/// finishWithSalt when the player confirms.
	/// </summary>
	private string m_activeFinish;
	/// <summary>
	/// Crafting floor per type key; StartCraftCard treats a target level of 0 as idle, and
	/// CompleteCardCraft treats a start time above 0 as a craft in progress.
	/// </summary>
	private Dictionary<string, CraftingFloorDO> m_crafting;
    private static System.Random _random = new System.Random();

    private CraftManager()
    {
        // Registering the reset callback makes m_crafting be re-read from the new user data
        // whenever the context resets.
        Context.Instance().RegisterManagerReset(loadFromCtx);
        loadFromCtx();
    }

    /// <summary>
    /// Only FABLE and GREEK are offered, in that order, and only once their floor exists in the
    /// map; floors are added lazily by getCraftingFloorStatus, so a type can be unlockable yet
    /// absent here.
    /// </summary>
    public List<String> GetAvailableCardTypes()
    {
        List<String> options = new List<string>();

        if (m_crafting.ContainsKey(FABLE))
        {
            options.Add(FABLE);
        }
        if (m_crafting.ContainsKey(GREEK))
        {
            options.Add(GREEK);
        }

        return options;
    }

    /// <summary>
    /// Needs at least one available type: with an empty list Next(0) returns 0 and indexing the
    /// empty list throws ArgumentOutOfRangeException.
    /// </summary>
    public String GetRandomAvailableCardType()
    {
        List<String> options = GetAvailableCardTypes();
        return (options[_random.Next(options.Count)]);
    }

    /// <summary>
    /// Gets the crafting floor value. WARNING: this should only be used for logic and everything else should use ImmutableWrappers. We currently use this because auto-syncing from floor to ctx might not get done properly
    /// </summary>
    /// <returns>The craft floor status.</returns>
    /// <param name="i_key">I key.</param>
    public CraftingFloorDO getCraftingFloorStatus(string i_key)
    {
        // user has it, return
        if (this.m_crafting.ContainsKey(i_key))
        {
            return this.m_crafting[i_key];
        }

        // A missing but unlockable floor is created on demand at unlocked level 1; a type that is
        // neither held nor unlockable yields null, which callers must handle.
        if (this.isUnlockable(i_key))
        {
            // return an empty crafting floor and update state
            this.m_crafting.Add(i_key, new CraftingFloorDO());
            this.m_crafting[i_key].m_levelUnlocked = 1;

            return this.m_crafting[i_key];
        }

        return null;
    }

    /// <summary>
    /// Mirrors isUnlockable: GREEK opens 24 hours after registration, every other key at
    /// registration time, including keys isUnlockable rejects.
    /// </summary>
    public long GetFloorUnlockTime(string i_key)
    {
        switch (i_key)
        {
            case GREEK:
                return ManagerBase<UserManager>.Instance().GetProfile().m_register + HRS_24;

            default:
                return ManagerBase<UserManager>.Instance().GetProfile().m_register;
        }
    }

    /// <summary>
    /// Starts the craft.
    /// </summary>
    /// <param name="typeKey">Type key.</param>
    /// <param name="level">Level.</param>
    public void StartCraftCard(string i_typeKey, int i_level)
    {
        // An unknown type key falls through every branch and returns without any feedback.
        if (this.m_crafting.ContainsKey(i_typeKey))
        {
            // A nonzero target level means a craft is already running on this floor, so each type
            // runs one craft at a time.
            if (this.m_crafting[i_typeKey].m_craftTargetLevel == 0)
            {
                // Levels above the floor's unlocked level are refused; e.g. with m_levelUnlocked
                // 3, levels 1 to 3 pass and level 4 shows the not-unlocked warning.
                if (this.m_crafting[i_typeKey].m_levelUnlocked >= i_level)
                {
                    // Check if we have all necessary resources for that
                    CardData data = DataManager.GetCardDataByLevel(i_level);
                    // Both the salt cost and the type's own resource cost for the requested level
                    // must be held; nothing is deducted here, as OnCardCraftResponse takes the new
                    // totals from the server.
                    if (ManagerBase<ResourceManager>.Instance().HasResource("SALT", data.costSalt)
                        && ManagerBase<ResourceManager>.Instance().HasResource(i_typeKey, data.costUQ))
                    {
                        if (ManagerBase<UserManager>.Instance().GetCharacter() == UserManager.KNIGHT)
                        {
                            Audio.Instance().PlayEffect(Effect.UI_CARDREADY_KNIGHT);
                        }
                        else
                        {
                            Audio.Instance().PlayEffect(Effect.UI_CARDREADY_WITCH);
                        }
						CardCraftReq request = new CardCraftReq();
                        request.level = i_level;
                        request.type = i_typeKey;
                        request.startTime = Time.CurrentTimeInMillis();

						// In the tower tutorial the start is backdated by 10 seconds, and
						// completion is attempted straight away further down.
						if (TutorialManager.inTowerTutorial) {
							request.startTime -= 10 * 1000;
						}

                        // Local floor state is not touched here; OnCardCraftResponse replaces the
                        // floor with the server's copy.
                        Server.Instance().Request(request, this.OnCardCraftResponse, this.OnException);
                        // craftTime is in seconds, so the ready notification is scheduled
                        // craftTime × 1000 ms from now; e.g. craftTime 300 gives now + 300,000 ms.
                        ManagerBase<NotificationManager>.Instance().SetCardCraft(i_typeKey, Time.CurrentTimeInMillis() + (1000 * data.craftTime));

						Dictionary<string, object> paramMap = new Dictionary<string,object>();
						paramMap.Add("type", i_typeKey);
						paramMap.Add("level", i_level);
						Analytics.sendEvent("crafting.craft", paramMap);
						
						TutorialManager.ping (TutorialManager.Ping.ENCHANT);

						if ( TutorialManager.inTowerTutorial )
						{
							// CompleteCardCraft works from m_crafting, which only
							// OnCardCraftResponse updates with the new craft.
							CompleteCardCraft( i_typeKey );	
						}
                    }
                    else
                    {
                        PopupPanel.Instance.showWarningPanel(ManagerBase<LocalizationMan>.Instance().GetValue("insufficient_resources_title"), null, ManagerBase<LocalizationMan>.Instance().GetValue("insufficient_resources_desc"), ManagerBase<LocalizationMan>.Instance().GetValue("popup_btn_default_txt"));
                    }
                }
                else
                {
                    PopupPanel.Instance.showWarningPanel(ManagerBase<LocalizationMan>.Instance().GetValue("not_unlocked_title"), null, ManagerBase<LocalizationMan>.Instance().GetValue("not_unlocked_desc"), ManagerBase<LocalizationMan>.Instance().GetValue("popup_btn_default_txt"));
                }
            }
            else
            {
                PopupPanel.Instance.showWarningPanel(ManagerBase<LocalizationMan>.Instance().GetValue("already_crafting_title"), null, ManagerBase<LocalizationMan>.Instance().GetValue("already_crafting_desc"), ManagerBase<LocalizationMan>.Instance().GetValue("popup_btn_default_txt"));
            }
        }
    }

    /// <summary>
    /// Finishs the card craft. If craft time already passed, it completes automatically, if not, it shows a prompt to pay salt for completing the craft now
    /// </summary>
    /// <param name="typeKey">Type key.</param>
    public void CompleteCardCraft(string i_typeKey)
    {
        if (this.m_crafting.ContainsKey(i_typeKey))
        {
            // A positive start time marks a running craft; zero leads to the not-crafting warning.
            if (this.m_crafting[i_typeKey].m_startTime > 0)
            {
                CardData data = DataManager.GetCardDataByLevel(this.m_crafting[i_typeKey].m_craftTargetLevel);
                // Ready once elapsed milliseconds exceed craftTime × 1000; e.g. craftTime 60,
                // started at 1,000,000 and now 1,060,001 gives 60,001 > 60,000, so it completes.
                if (data.craftTime * 1000 < (Time.CurrentTimeInMillis() - this.m_crafting[i_typeKey].m_startTime))
                {
                    if (ManagerBase<UserManager>.Instance().GetCharacter() == UserManager.KNIGHT)
                    {
                        Audio.Instance().PlayEffect(Effect.UI_CARDREADY_KNIGHT);
                    }
                    else
                    {
                        Audio.Instance().PlayEffect(Effect.UI_CARDREADY_WITCH);
                    }
                    CompleteCardReq request = new CompleteCardReq();
                    request.adjustment = this.getAdjustment(data, this.m_crafting[i_typeKey].m_craftTargetLevel);
                    request.type = i_typeKey;
					// The card is rolled on the client at target level plus adjustment, clamped to
					// 1 to 9; e.g. target 9 with +1 gives 10 and becomes 9, target 1 with −1 gives
					// 0 and becomes 1. The card added to the deck is the one returned in
					// OnCardCompleteResponse.
					request.requestCard = craftRandomCard(i_typeKey, Math.Min(9,Math.Max(this.m_crafting[i_typeKey].m_craftTargetLevel + request.adjustment, 1)));
                    request.completeTime = Time.CurrentTimeInMillis();
                    Server.Instance().Request(request, this.OnCardCompleteResponse, this.OnException);
                    // The pending ready notification is cancelled as soon as completion is
                    // requested.
                    ManagerBase<NotificationManager>.Instance().CancelCardCraft(i_typeKey);

                    UniRate.Instance.LogEvent(true);

                    Dictionary<string, object> paramMap = new Dictionary<string, object>();
                    paramMap.Add("type", request.type);
                    Analytics.sendEvent("crafting.complete", paramMap);
                }
                else
                {
                    //finish by salt
                    this.m_activeFinish = i_typeKey;
                    long craftTime = 1000 * DataManager.GetCardDataByLevel(this.m_crafting[this.m_activeFinish].m_craftTargetLevel).craftTime;
                    // Price comes from the milliseconds still left; finishWithSalt recomputes it
                    // on confirmation, so the charge can differ from the shown number if time
                    // moves the remainder into another tier or step.
                    long salt = calculateSaltForDuration((this.m_crafting[this.m_activeFinish].m_startTime + craftTime) - Time.CurrentTimeInMillis());
                    PopupPanel.Instance.showYesNoPanel(ManagerBase<LocalizationMan>.Instance().GetValue("finish_with_salt_title"), finishWithSalt, null, ManagerBase<LocalizationMan>.Instance().GetValue("finish_with_salt_desc", string.Empty + salt), ManagerBase<LocalizationMan>.Instance().GetValue("finish_with_salt_yes_btn"), ManagerBase<LocalizationMan>.Instance().GetValue("finish_with_salt_no_btn"));
                }
            }
            else
            {
                PopupPanel.Instance.showWarningPanel(ManagerBase<LocalizationMan>.Instance().GetValue("not_crafting_title"), null, ManagerBase<LocalizationMan>.Instance().GetValue("not_crafting_desc"), ManagerBase<LocalizationMan>.Instance().GetValue("popup_btn_default_txt"));
            }
        }
    }

    public void DisenchantCard(string i_cardId)
    {
        // Cards not held are ignored silently; cards in the active deck are refused with a
        // warning.
        if (ManagerBase<DeckManager>.Instance().HasCard(i_cardId))
        {
            if (!ManagerBase<DeckManager>.Instance().IsActiveCard(i_cardId))
            {
                DisenchantCardReq request = new DisenchantCardReq();
                request.cardId = i_cardId;
                request.disenchTime = Time.CurrentTimeInMillis();

                // Tutorial disenchants are backdated 10 seconds, as craft start times are.
                if (TutorialManager.inTowerTutorial) {
                    request.disenchTime -= 10 * 1000;
                }

                Server.Instance().Request(request, this.OnCardDisenchantCompleteResponse, this.OnException);

                Analytics.sendEvent("crafting.disenchant", null);
                TutorialManager.ping(TutorialManager.Ping.DISENCHANT);
            }
            else
            {
                PopupPanel.Instance.showWarningPanel(ManagerBase<LocalizationMan>.Instance().GetValue("disench_active_card_title"), null, ManagerBase<LocalizationMan>.Instance().GetValue("disench_active_card_desc"), ManagerBase<LocalizationMan>.Instance().GetValue("disench_active_card_btn"));
            }
        }
    }

    public CardDO CraftRandomWinReward()
    {
		string type = GetRandomAvailableCardType();
        // The type comes from the available list, so its floor exists. Level is drawn below half
        // the unlocked level and raised to at least 1; e.g. unlocked 6 gives Next(3) in 0 to 2, so
        // level 1, 1 or 2; unlocked 1 gives Next(1) = 0, so level 1.
        int level = Math.Max (1, _random.Next(Math.Max (1, this.m_crafting [type].m_levelUnlocked / 2)));
		return craftRandomCard(type, level);
    }

	/// <summary>
	/// Builds a card entirely on the client with a new object id; the level data sets rarity, the
	/// multiplier floor and each slot's skill level.
	/// </summary>
	public CardDO craftRandomCard(string i_type, int i_level) {
		CardData level_data = DataManager.GetCardDataByLevel (i_level);
		
		CardDO newCard = new CardDO();
		
		newCard.m_id = (string) ObjectId.NewObjectId();
		
		// Card level
		newCard.m_level = i_level;
		// getType may turn the type into COMMON, and artwork is then picked from the resolved
		// type's range, which must hold at least one entry.
		newCard.m_type =  getType(i_type, level_data);
		
		// Artwork
		List<ArtworkData> artwork_range = DataManager.GetArtworkRange(newCard.m_type);
		newCard.m_artwork = artwork_range[_random.Next(artwork_range.Count)].artworkId;
		
		
		// Multiplier
		double minimumMultiplier = level_data.minMultiplier;
		bool commonCard = false;
		// Spread from the level's minimum up to just below 1 in 1% steps; e.g. minimum 0.5 and
		// roll 40 give 0.5 + 0.40 × 0.5 = 0.7, and a common card then gets 0.7 × 0.6 = 0.42.
		newCard.m_multiplier = minimumMultiplier + (_random.Next(100) / 100.0) * (1 - minimumMultiplier);

        // The type is uppercased first, so a common type matches in any letter case.
        if (COMMON.Equals(newCard.m_type.ToUpper()))
		{
			newCard.m_multiplier *= 0.6;
			commonCard = true;
		}
		
		
		// Create card skills first active
		newCard.m_skills = new List<SkillDO>();
		// Slot 1 always takes the basic attack when its level is above 0; a slot level of 0 leaves
		// that slot out, so a card has zero to three skills.
		int slot1_skill_level = DataManager.GetCardDataByLevel(newCard.m_level).slot1level;
		if(slot1_skill_level > 0)
		{
			newCard.m_skills.Add(createRandomSkill(slot1_skill_level, commonCard, (int)EnumSkill.BASIC_ATTACK));
		}

		int slot2_skill_level = DataManager.GetCardDataByLevel(newCard.m_level).slot2level;
		// Type 0 asks createRandomSkill for any skill but the basic attack; slots 2 and 3 roll
		// independently and can get the same type.
		if(slot2_skill_level > 0)
		{
			// Slot 2 is a passive skill
			newCard.m_skills.Add(createRandomSkill(slot2_skill_level,commonCard, 0));
		}
		
		
		int slot3_skill_level = DataManager.GetCardDataByLevel(newCard.m_level).slot3level;
		if(slot3_skill_level > 0)
		{
			// Slot 3 is a passive skill
			newCard.m_skills.Add(createRandomSkill(slot3_skill_level,commonCard, 0));
		}


		
		return newCard;
	}

    private bool isUnlockable(string i_type)
    {
        switch (i_type)
        {
            case FABLE:
                return true;
            case GREEK:
                // GREEK unlocks once registration lies more than 24 hours in the past; FABLE is
                // always unlockable, and any other key, COMMON included, never is.
                return ManagerBase<UserManager>.Instance().GetProfile().m_register < (Time.CurrentTimeInMillis() - HRS_24);
            default:
                return false;
        }
    }

    #region Finish with salt

    private void finishWithSalt()
    {
        // Does nothing unless a prompt has stored a type key.
        if (this.m_activeFinish != null)
        {
            long craftTime = 1000 * DataManager.GetCardDataByLevel(this.m_crafting[this.m_activeFinish].m_craftTargetLevel).craftTime;
            long salt = calculateSaltForDuration((this.m_crafting[this.m_activeFinish].m_startTime + craftTime) - Time.CurrentTimeInMillis());

            // The price is only checked here, and deduction waits for the server's reply in
            // OnFinishWithSaltResponse; a shortfall offers to open the shop instead.
            if (ManagerBase<ResourceManager>.Instance().HasResource("SALT", salt))
            {
				FinishWtSaltReq request = new FinishWtSaltReq();
                request.finishTime = Time.CurrentTimeInMillis();
                request.type = this.m_activeFinish;
                request.saltAmt = salt;
                Server.Instance().Request(request, this.OnFinishWithSaltResponse, this.OnException);
                Dictionary<string, object> paramMap = new Dictionary<string, object>();
                paramMap.Add("salt", salt);
                Analytics.sendEvent("crafting.finishWithSalt", paramMap);
            }
            else
            {
                PopupPanel.Instance.showYesNoPanel(ManagerBase<LocalizationMan>.Instance().GetValue("finish_with_salt_insufficient_salt_title"), ShopPanel.Instance.Show, null, ManagerBase<LocalizationMan>.Instance().GetValue("finish_with_salt_insufficient_salt_desc"), ManagerBase<LocalizationMan>.Instance().GetValue("finish_with_salt_insufficient_salt_yes_btn"), ManagerBase<LocalizationMan>.Instance().GetValue("finish_with_salt_insufficient_salt_no_btn"));
            }
        }
    }

    private long calculateSaltForDuration(long i_duration)
    {
        // Milliseconds are truncated to whole seconds before the tier lookup; a zero or negative
        // remainder lands in tier 2 at 5 salt.
        long durationInSeconds = i_duration / 1000;
        switch (this.calculateTimeTier(durationInSeconds))
        {
            case 2:
                return 5;
            case 3:
                // e.g. 120 s left: ceil(0.0325 × 120 + 0.75) = ceil(4.65) = 5.
                return (long)Mathf.Ceil((0.0325f * durationInSeconds) + 0.75f);
            case 4:
                // e.g. 600 s left: ceil(26.16 + 1.26363) = 28.
                return (long)Mathf.Ceil((0.0436f * durationInSeconds) + 1.26363f);
            case 5:
                // e.g. 3,600 s left: ceil(80.424 + 40) = 121.
                return (long)Mathf.Ceil((0.02234f * durationInSeconds) + 40f);
            case 6:
                // e.g. 86,400 s left: ceil(864 + 430.7692) = 1,295.
                return (long)Mathf.Ceil((0.01f * durationInSeconds) + 430.7692f);
            default:
                return 5;
        }
    }

    /// <summary>
    /// Thresholds in seconds: under 60 is tier 2, under 300 tier 3, under 3,600 tier 4, under
    /// 86,400 tier 5, and one day or more is tier 6, including 14 days or more.
    /// </summary>
    private int calculateTimeTier(long i_duration)
    {
        if (i_duration < 60)
        {
            // Tier 2.
            return 2;
        }
        // Minute or more
        else if (i_duration < 60 * 5)
        {
            // Tier 3.
            return 3;
        }
        // 5 minutes or more
        else if (i_duration < 60 * 60)
        {
            // Tier 4.
            return 4;
        }
        // 1 Hour or more
        else if (i_duration < 60 * 60 * 24)
        {
            // Tier 5.
            return 5;
        }
        // 1 day or more
        else if (i_duration < 60 * 60 * 24 * 14)
        {
            // Tier 6.
            return 6;
        }
        // 14 days or more
        else
        {
            // Tier doesn't change.
            return 6;
        }
    }

    private void OnFinishWithSaltResponse(BaseResponse i_resp)
    {
		FinishWtSaltRes response = (FinishWtSaltRes)i_resp;
        if (response.success)
        {
            // The server's floor replaces the local one and is written back, then the charged salt
            // amount from the response is subtracted.
            this.m_crafting[response.type] = response.floor;
            this.updateCraft();
            ManagerBase<ResourceManager>.Instance().ChangeResource("SALT", -1 * response.saltAmt);
        }
    }

    #endregion

    private int getAdjustment(CardData i_cardData, int i_targetLevel)
    {
        double chanceSum = i_cardData.chanceAdv + i_cardData.chanceCur + i_cardData.chanceLow;
        // The roll is scaled to the sum of the three chances; e.g. adv 0.2, cur 0.5, low 0.3 give
        // Next(100), so rolls 0 to 19 return +1, rolls 20 to 69 return 0, and rolls 70 to 99
        // return −1.
        int prob = _random.Next((int)Math.Round(chanceSum * 100));
        double probDouble = (prob / 100.0);
        if (probDouble < i_cardData.chanceAdv)
        {
            // +1 adjustment
            return 1;
        }
        else if (probDouble < i_cardData.chanceAdv + i_cardData.chanceCur)
        {
            // 0 adjustment
            return 0;
        }
        else
        {
            // -1 adjustment:
            return -1;
        }
    }

	private string getType(string i_type, CardData i_cardData) {

		if ( ! TutorialManager.inTowerTutorial )
		{
	        // Outside the tutorial the requested type is kept with probability chanceRare and
	        // otherwise becomes COMMON; e.g. chanceRare 0.3 keeps rolls 0 to 29 out of 0 to 99,
	        // 30%. The tutorial always keeps the requested type.
	        int prob = _random.Next(100);
	        double probDouble = (prob / 100.0);
	        if (probDouble < i_cardData.chanceRare)
	        {
	           return i_type;
	        }
	        else
	        {
	            return COMMON;
	        }
		}
		else
		{
			return i_type;
		}		
	}

    private void OnCardDisenchantCompleteResponse(BaseResponse i_resp)
    {
        DisenchantCardRes response = (DisenchantCardRes)i_resp;
        if (response.success)
        {
            // Balances are read before UpdateResources below so the reward view can show the gain;
            // moving that update earlier would make both differences zero.
            long saltBefore = ManagerBase<ResourceManager>.Instance().GetResource("SALT");
            long saltAfter = response.resources.m_resourceMap["SALT"];
            long uqBefore = 0, uqAfter = 0;
            // A COMMON card has no type resource, so its difference stays 0 and only salt counts.
            if (!CraftManager.COMMON.Equals(response.type))
            {
                uqBefore = ManagerBase<ResourceManager>.Instance().GetResource(response.type);
                uqAfter = response.resources.m_resourceMap[response.type];
            }

            // The reward view appears only on a positive gain in salt or in the type resource.
            if ((saltAfter - saltBefore) > 0 || (uqAfter - uqBefore) > 0)
            {
                RewardsView.Instance.Show(response.type, (int)(uqAfter - uqBefore), (int)(saltAfter - saltBefore), null);
            }

            // The server's full card list and resource map replace the local state.
            ManagerBase<DeckManager>.Instance().UpdateCards(response.cards);
            ManagerBase<ResourceManager>.Instance().UpdateResources(response.resources);
            ManagerBase<UserManager>.Instance().CardDisenchanted();
            this.updateCraft();
        }
    }

    private void OnCardCompleteResponse(BaseResponse i_resp)
    {
        CompleteCardRes response = (CompleteCardRes)i_resp;
        if (response.success && response.craftedCard != null)
        {
            ManagerBase<DeckManager>.Instance().AddCard(response.craftedCard);
            // Clearing target level and start time returns the floor to idle so StartCraftCard
            // accepts a new craft.
            this.m_crafting[response.type].m_craftTargetLevel = 0;
            this.m_crafting[response.type].m_startTime = 0;

            // A higher crafted level raises the unlocked level; e.g. unlocked 3 with a +1
            // adjustment on target 3 yields level 4, which becomes craftable.
            if (response.craftedCard.m_level > this.m_crafting[response.type].m_levelUnlocked)
            {
                PopupPanel.Instance.showWarningPanel(ManagerBase<LocalizationMan>.Instance().GetValue("new_craft_unlocked_title"), null, ManagerBase<LocalizationMan>.Instance().GetValue("new_craft_unlocked_desc"), ManagerBase<LocalizationMan>.Instance().GetValue("new_craft_unlocked_btn"));
                this.m_crafting[response.type].m_levelUnlocked = response.craftedCard.m_level;
            }

            this.updateCraft();
            ManagerBase<UserManager>.Instance().CardCrafted();

            // show end card
            RewardsView.Instance.Show(string.Empty, 0, 0, response.craftedCard);
        }
    }

    private void OnCardCraftResponse(BaseResponse i_resp)
    {
        CardCraftRes response = (CardCraftRes)i_resp;
        if (response.success && response.floor != null)
        {
            // The server's floor carries the start time and target level that CompleteCardCraft
            // later reads; resources also come from the response rather than being deducted
            // locally.
            this.m_crafting[response.type] = response.floor;
            this.updateCraft();
            ManagerBase<ResourceManager>.Instance().UpdateResources(response.resources);
        }
    }

    private void OnException(RemoteException i_exception)
    {
        // The popup's button starts a full sync through SyncManager after a failed request.
        PopupPanel.Instance.showWarningPanel(ManagerBase<LocalizationMan>.Instance().GetValue("crafting_error_title"), ManagerBase<SyncManager>.Instance().RequestSync, ManagerBase<LocalizationMan>.Instance().GetValue("crafting_error_desc"), null);
        Debug.LogError("There was an error processing your request: " + i_exception);
    }

    private void loadFromCtx()
    {
        UserDO user = Context.Instance().Get<UserDO>(Context.USERDATA);
        // The map comes from the context's user data, and updateCraft writes it back to that same
        // entry.
        this.m_crafting = user.m_crafting;
    }

    private void updateCraft()
    {
        UserDO user = Context.Instance().Get<UserDO>(Context.USERDATA);
        user.m_crafting = this.m_crafting;
        Context.Instance().Set<UserDO>(Context.USERDATA, user, false);
    }

	private SkillDO createRandomSkill(int i_skillLevel, bool i_isCommon, int i_type) {
		
		SkillDO newSkill = new SkillDO();
		List<EnumSkill> skillTypes = DataManager.GetUniqueSkillTypes();
        if (i_type == 0)
        {
            // Rerolls until the type is neither 0 nor BASIC_ATTACK, so the skill list must hold
            // another type for the loop to end.
            while(newSkill.m_type == 0 || newSkill.m_type == (int)EnumSkill.BASIC_ATTACK)
            {
                newSkill.m_type = (int)skillTypes[_random.Next(skillTypes.Count)];
            }
        }
        else
        {
            newSkill.m_type = i_type;
        }
		newSkill.m_level = i_skillLevel;
		
		float minimumMultiplier = DataManager.GetSkillByTypeAndLevel(newSkill.m_type, newSkill.m_level).minMultiplier;
		// Same 1% step spread as the card multiplier, in float; common cards get 0.6× here as
		// well.
		newSkill.m_multiplier = minimumMultiplier + (_random.Next(100) / 100.0f) * (1 - minimumMultiplier);
		
		if (i_isCommon)
		{
			newSkill.m_multiplier *= 0.6f;
		}
		
		newSkill.m_dice = new List<SkillDO.DiceType>();
		// Dice count is looked up at index level − 1, so the skill level must be at least 1 and
		// within the table.
		for (int diceIndex = 0; diceIndex < SkillData.DICECOUNTPERSKILLLEVEL[newSkill.m_level - 1]; diceIndex++)
		{
			// Each die name drawn from SkillData.DICE is parsed into DiceType ignoring case; a
			// name with no matching member throws.
			newSkill.m_dice.Add((SkillDO.DiceType)Enum.Parse(typeof(SkillDO.DiceType), SkillData.DICE[_random.Next(SkillData.DICE.Length)], true));
		}

		return newSkill;
	}
}

using UnityEngine;
using System;
using System.Collections.Generic;
using Telsalia.Gram.Tower.Framework;
using Telsalia.Gram.Tower.Framework.Data;
using Glow11;

public class AI
{

    Card[] m_selfCards;
    Card[] m_opponentCards;
    
    Dice[] m_dice;

    Card m_selectedCard;

    float selfCurrentDmgPot;
    float selfCurrentHealPot;
    float selfHealPercentage;

    float opponentAvgHp;
    float opponentCurrentDmgPot;
    float opponentCurrentHealPot;

    float SituationalHEALThreatMul = 1f;
    float SituationalDMGThreatMul = 1f;
    float SituationalSTUNThreatMul = 1f;

    float SitSelfHealMul = 1f;
    float SitSelfStunMul = 1.2f;
    float SitSelfDmgMul = 2f;

    Card selfSingleMaxDmgCard;


    public AI(Card[] i_selfCards, Card[] i_opponentCards, Dice[] i_currentDice, Card i_activeCard, Card i_targetCard)
    {
        m_selfCards = i_selfCards;
        m_opponentCards = i_opponentCards;
        m_dice = i_currentDice;
        m_selectedCard = i_activeCard;
        init();
    }

    static readonly float HPW = 1f;
    static readonly float DMGW = 12f;
    static readonly float HEALW = 3f;
    static readonly float STUNW = 1.2f;
    static readonly float ONESHOTW = 5f;

    /// <summary>
    /// Returns the acting card in slot 0 and the targeted enemy card in slot 1. Both picks use
    /// strict "&gt;", so on ties the earliest card wins.
    /// </summary>
    public Card[] pickCard()
    {
        // The enemy card with the highest threat becomes the target. Dead cards score 0, so they
        // are only picked when no living card scores above 0.
        float[] opCardW = new float[m_opponentCards.Length];
        float maxOpCardW = 0;
        int maxOpCardI = 0; 

        for (int i = 0; i < m_opponentCards.Length; i++)
        {
            opCardW[i] = getThreatAssesment(m_opponentCards[i]);
            if (opCardW[i] > maxOpCardW) 
            {
                maxOpCardW = opCardW[i];
                maxOpCardI = i;
            }

        }
        
        float selfCardW = 0;
        int selfCardIndex = -1;
        // Falls back to the first living card so selfCardIndex stays valid even when every
        // usefulness score is 0.
        for (int i = 0; i < m_selfCards.Length; i++) //just needed something alive lol
        {
            if (m_selfCards[i].getHp() > 0)
            {
                selfCardIndex = i;
                break;
            }
        }

        for (int i = 0; i < m_selfCards.Length; i++)
        {
            float weight = getUsefullness(m_selfCards[i], m_dice);
            if (weight > selfCardW)
            {
                selfCardW = weight;
                selfCardIndex = i;
            }
        }

        Card[] ret = new Card[2];
        // Finisher override: if the target's remaining HP is below our strongest card's damage,
        // that card attacks regardless of usefulness.
        if (m_opponentCards[maxOpCardI].getHp() > 0 && m_opponentCards[maxOpCardI].getHp() < getCardDamagePotential(selfSingleMaxDmgCard))
        {
            ret[0] = selfSingleMaxDmgCard;
        }
        else
        {
            ret[0] = m_selfCards[selfCardIndex];
        }
        
        ret[1] = m_opponentCards[maxOpCardI];
        return ret;
    }

    public string getEmoteResponse(string i_msg)
    {
        // Replies to about 75% of emotes. The rest, and any unknown code, return "none".
        if (UnityEngine.Random.value <= 0.75f)
        {
            switch (i_msg)
            {
                case "h":
                    return "h";
                case "t":
                    return "w";
                case "w":
                    return "t";
                case "c":
                    return "t";
                case "d":
                    return "g";
                case "g":
                    return "d";
                case "a":
                    return "w";
                default:
                    return "none";
            }
        }
        else
        {
            return "none";
        }
    }


    public List<Dice> pickFreeze() //picks dice to freeze for 2 rounds from the beginning
    {
        List<Dice> ret = new List<Dice>();


        // Each round rebuilds the dice pool from the full set, so the two rounds judge slots
        // independently. The shared ret list removes duplicates.
        for (int curRound = 1; curRound <= 2; curRound++)
        {
            bool stunExists = false;
            foreach (Slot slot in m_selectedCard.slots)
            {


                // Only the first stun slot in a round is evaluated. Later stun slots are skipped.
                if (slot.type != EnumSkill.STUN_1_ROUND || (slot.type == EnumSkill.STUN_1_ROUND && !stunExists))
                {
                    List<Dice> dice = new List<Dice>();

                    List<Card.ConsumableColor> consumable = new List<Card.ConsumableColor>();

                    foreach (Dice i in m_dice)
                    {
                        consumable.Add(new Card.ConsumableColor(i.getColor(), i));
                    }


                    List<SkillDO.DiceType> diceForSlot = slot.GetDice();

                    bool success = true;
                    // Starts at -1, so count > 0 means the slot was fully paid at least once. Dice
                    // from a partial pass stay in the dice list too.
                    int count = -1;
                    float additionalImpossiblePenaltyValue = 0;

                    while (diceForSlot != null && success == true)
                    {
                        count++;
                        foreach (SkillDO.DiceType type in diceForSlot)
                        {
                            bool found = false;
                            foreach (Card.ConsumableColor consumableColor in consumable)
                            {
                                if (consumableColor.type == type)
                                {
                                    if (!consumableColor.isUsed)
                                    {
                                        dice.Add(consumableColor.dice);
                                        consumableColor.isUsed = true;
                                        found = true;
                                        break;
                                    }
                                }
                            }
                            if (!found)
                            {
                                // 0.3 per missing die, scaled by the unused dice not already
                                // chosen for freezing.
                                additionalImpossiblePenaltyValue += 0.3f * getAvailableCount(consumable, ret);
                                success = false;
                                break;
                            }
                        }
                        // Stun slots stop after one pass, so count stays 0 and round 1 never
                        // freezes for them.
                        if (slot.type == EnumSkill.STUN_1_ROUND)
                        {
                            stunExists = true;
                            break;
                        }
                    }

                    if (curRound == 1)
                    {
                        if (count > 0)
                        {
                            // With the defaults the average is (2 + 1 + 1.2) / 3 = 1.4, so only
                            // skills weighted above 0.7 qualify.
                            if (getSkillWeight(slot) > (getAvgSkillWeight() / 2))
                            {
                                foreach (Dice i in dice)
                                {
                                    if (!ret.Contains(i)) ret.Add(i);
                                }
                            }
                        }
                    }
                    else
                    {
                        if ((count + additionalImpossiblePenaltyValue) * getSkillWeight(slot) > getAvgSkillWeight())
                        {
                            foreach (Dice i in dice)
                            {
                                if (!ret.Contains(i)) ret.Add(i);
                            }
                        }
                    }
                }
            }
        }
        return ret;
    }
    float getSkillWeight(Slot i_slot)
    {
        switch (i_slot.type)
        {
            case EnumSkill.BASIC_ATTACK:
                return SitSelfDmgMul;
            case EnumSkill.DAMAGE:
                return SitSelfDmgMul;
            case EnumSkill.HEAL:
                return SitSelfHealMul;
            case EnumSkill.STUN_1_ROUND:
                return SitSelfStunMul;
            default:
                return 0;
        }
    }

    float getAvgSkillWeight()
    {
        return (SitSelfDmgMul + SitSelfHealMul + SitSelfStunMul) / 3;
    }

    void init()
    {
        float hp = 0;
        float selfCardDmgPot = 0;
        float selfCardHealPot = 0;
        float hpMax = 0;

        // Starting at -1 makes the first alive card the max-damage card even with 0 damage.
        float selfSingleMaxDmg = -1;


        foreach (Card i in m_selfCards)
        {
            if (i.isAlive)
            {
                hp += i.getHp();
                hpMax += i.getMaxHp();
                if (i.getHp() > 0)
                {
                    selfCardDmgPot += getCardDamagePotential(i);
                    selfCardHealPot += getCardHealPotential(i);
                }

                if (getCardDamagePotential(i) > selfSingleMaxDmg)
                {
                    selfSingleMaxDmg = getCardDamagePotential(i);
                    selfSingleMaxDmgCard = i;
                }
            }
        }

        selfHealPercentage = hp / hpMax;
        selfCurrentDmgPot = selfCardDmgPot;
        selfCurrentHealPot = selfCardHealPot;

        hp = 0;
        selfCardDmgPot = 0;
        selfCardHealPot = 0;
        hpMax = 0;

        foreach (Card i in m_opponentCards)
        {
            if (i.isAlive)
            {
                hp += i.getHp();
                hpMax += i.getMaxHp();
                if (i.getHp() > 0)
                {
                    selfCardDmgPot += getCardDamagePotential(i);
                    selfCardHealPot += getCardHealPotential(i);
                }
            }
        }
        float opHp = hp / hpMax;
        // Divides by all opponent cards, dead ones included.
        opponentAvgHp = hp / m_opponentCards.Length;
        opponentCurrentDmgPot = selfCardDmgPot;
        opponentCurrentHealPot = selfCardHealPot;

        
        // The multipliers only ever scale from their defaults, and they are set once per AI
        // instance.
        if (opponentCurrentHealPot > selfCurrentDmgPot)
        {
            SituationalHEALThreatMul *= 3;
        }
        if (selfCurrentHealPot > opponentCurrentDmgPot)
        {
            SituationalDMGThreatMul *= 0.5f;
        }
        if (selfHealPercentage >= 0.75f)
        {
            // At 75% health or more, healing adds nothing to a card's usefulness.
            SitSelfHealMul *= 0;
        }
        // Aggressive mode: damage weight becomes 2 * 4 = 8, stun 1.2 * 0.001 = 0.0012 and heal at
        // most 0.001.
        if (selfCurrentDmgPot > opponentCurrentDmgPot || selfHealPercentage > opHp + 0.15)
        {
            SitSelfDmgMul *= 4;
            SitSelfStunMul *= 0.001f;
            SitSelfHealMul *= 0.001f;
        }

    }

    float getUsefullness(Card i_card, Dice[] i_dice)
    {
        float ret = 0;

        // Dead cards and cards with every slot stunned score 0.
        if (i_card.getHp() > 0 && !i_card.isAllSlotsStunned())
        {
            ret += getCardUsabilityToDice(i_card, i_dice);
            if (getCardDamagePotential(i_card) > 0)
            {
                ret += DMGW * SitSelfDmgMul * getCardDamagePotential(i_card);
            }
            if (getCardHealPotential(i_card) > 0)
            {
                if (selfHealPercentage != 1)
                {
                    ret += HEALW * SitSelfHealMul * getCardHealPotential(i_card);
                }
            }
            if (cardHasStun(i_card))
            {
                ret += STUNW * SitSelfStunMul;
            }


        }

        return ret;
    }

    float getCardUsabilityToDice(Card i_card, Dice[] i_dice)
    {
        // A product over slots, so any slot scoring 0 zeroes the whole card's dice usability.
        float ret = 100f;
        foreach (Slot slot in i_card.slots)
        {
            ret *= getSlotChance(slot, i_dice);
        }
        return ret;
    }
    float getSlotChance(Slot i_slot, Dice[] i_dice)
    {
        
        float additionalImpossibilityPenalty = 0;


        List<Card.ConsumableColor> consumable = new List<Card.ConsumableColor>();
        
        foreach (Dice i in i_dice)
        {
            consumable.Add(new Card.ConsumableColor(i.getColor(), i));
        }
        
    
        List<SkillDO.DiceType> diceForSlot = i_slot.GetDice();

        bool success = true;
        int count = 0;
        // Each pass pays the slot again from the same pool and counts it, ending at the first pass
        // with a missing die. The result is penalty * passes. A null dice list gives 0.
        while ( diceForSlot != null && success == true)
        {
            count ++;
            foreach (SkillDO.DiceType type in diceForSlot)
            {
                bool found = false;
                foreach (Card.ConsumableColor consumableColor in consumable)
                {
                    if (consumableColor.type == type)
                    {
                        if (!consumableColor.isUsed)
                        {
                            consumableColor.isUsed = true;
                            found = true;
                            break;
                        }
                    }
                }
                if (!found)
                {
                    additionalImpossibilityPenalty += 0.3f * getAvailableCount(consumable, new List<Dice>());
                    success = false;
                }
            }
        }

        return additionalImpossibilityPenalty * count;
    }

    int getAvailableCount(List<Card.ConsumableColor> i_consumable, List<Dice> i_diceToFreeze)
    {
        int count = 0;
        foreach (Card.ConsumableColor i in i_consumable)
        {
            if (!i.isUsed && !i_diceToFreeze.Contains(i.dice)) count++;
        }
        return count;
    }

    float getThreatAssesment(Card i_card)
    {

        if (i_card.getHp() > 0)
        {
            // HP is relative to the opponents' average HP. Damage and heal are shares of the
            // opponent totals, guarded against dividing by 0.
            float ret = HPW * SituationalHEALThreatMul * i_card.getHp() / opponentAvgHp;
            if (opponentCurrentDmgPot > 0)
            {
                ret += DMGW * SituationalDMGThreatMul * getCardDamagePotential(i_card) / opponentCurrentDmgPot;
            }
            if (opponentCurrentHealPot > 0)
            {
                ret += HEALW * SituationalHEALThreatMul * getCardHealPotential(i_card) / opponentCurrentHealPot;
            }
            if (cardHasStun(i_card))
            {
                ret += STUNW * SituationalSTUNThreatMul;
            }

            // Bonus for targets our strongest card could finish in one go.
            if (getCardDamagePotential(selfSingleMaxDmgCard) > i_card.getHp()) ret += ONESHOTW;

            return ret;
        }
        else return 0;
    }

    bool cardHasStun(Card i_card)
    {
        foreach (Slot slot in i_card.slots)
        {
            if (slot.GetSkillType() == EnumSkill.STUN_1_ROUND)
            {
                return true;
            }
        }
        return false;
    }

    float getCardDamagePotential(Card i_card)
    {
        float ret = 0;

        foreach (Slot slot in i_card.slots)
        {
            // Only slots whose level is above the card's stunned level count.
            if (i_card.levelStunned < slot.level)
            {
                ret += getSlotDamagePot(slot);
            }
        }
        return ret;
    }
    
    float getCardHealPotential(Card i_card)
    {
        float ret = 0;
        
        foreach (Slot slot in i_card.slots)
        {
            if (i_card.levelStunned < slot.level)
            {
                ret += getSlotHealPot(slot);
            }
        }

        return ret;
    }

    float getSlotDamagePot(Slot i_slot)
    {
        switch (i_slot.GetSkillType())
        {
            case EnumSkill.BASIC_ATTACK: 
                    // Integer division: 5 dice and 2 elements give 2, so amount 3 yields 6. With
                    // more elements than dice it yields 0.
                    return i_slot.amount * (m_dice.Length / i_slot.elements.Count);
            case EnumSkill.DAMAGE:  
                    return i_slot.amount * (m_dice.Length / i_slot.elements.Count);
            default: return 0;

        }
    }

    float getSlotHealPot(Slot i_slot)
    {
        switch (i_slot.GetSkillType())
        {
            case EnumSkill.HEAL:    return i_slot.amount * (m_dice.Length / i_slot.elements.Count);
            default: return 0;
        }
    }

}

using System.Collections.Generic;
using Telsalia.Gram.Tower.Framework;
using Telsalia.Gram.Tower.Framework.ComLayer;
using Telsalia.Gram.Tower.Framework.ComLayer.Lib;
using Telsalia.Gram.Tower.Framework.Data;
using UnityEngine;
using Requests;

/// <summary>
/// Singleton holding the user's cards and active deck ids, loaded from the user context.
/// </summary>
public class DeckManager : ManagerBase<DeckManager>
{
    private List<CardDO> m_cards;
    private List<string> m_activeCards;

    private DeckManager()
    {
        Context.Instance().RegisterManagerReset(loadFromCtx);
        loadFromCtx();
    }

    /// <summary>
    /// Gets the active deck.
    /// </summary>
    /// <returns>The active deck.</returns>
    public List<CardDO> GetActiveCards()
    {
        List<CardDO> activeCards = new List<CardDO>();
        // An id with no owned card adds a null entry, because GetCardById returns null.
        foreach(string cardId in this.m_activeCards)
        {
            activeCards.Add(GetCardById(cardId));
        }
        return activeCards;
    }

    public List<CardDO> GetCards()
    {
        // Returns the stored list itself, so changes by callers change the manager's cards.
        return this.m_cards;
    }

    /// <summary>
    /// Sets the active deck. This request the server to save this information and ensures that the deck won't get lost based on itens being disenchanted or someone cheating
    /// </summary>
    /// <param name="i_newDeck">I new deck.</param>
    public void SetActiveCards(List<string> i_newDeck)
    {
        // The local active deck changes only when OnActiveCardUpdate stores the server's deck.
        SetActiveDeckReq request = new SetActiveDeckReq();
        request.cardsPicked = i_newDeck;
        Server.Instance().Request(request, this.OnActiveCardUpdate, this.OnException);

        Analytics.sendEvent("deck.changeActiveDeck", null);
    }

    /// <summary>
    /// Adds a new card to the user.
    /// </summary>
    /// <param name="i_card">I card.</param>
    public void AddCard(CardDO i_card)
    {
        // The card is stored and written to context before the size check.
        this.m_cards.Add(i_card);
        this.updateCards();

        // Too many cards, we should request some to be destroyed
        if (this.m_cards.Count > 20)
        {
            // The 21st card and every later one prompts for disenchanting. The delegate reads
            // GetCards when pressed, not when shown.
            PopupPanel.Instance.showYesNoPanel(ManagerBase<LocalizationMan>.Instance().GetValue("deck_many_cards_title"), delegate { DisenchantPanel.Instance.Show(DeckManager.Instance().GetCards()); }, null, ManagerBase<LocalizationMan>.Instance().GetValue("deck_many_cards_desc"), ManagerBase<LocalizationMan>.Instance().GetValue("deck_many_cards_btn_yes"), ManagerBase<LocalizationMan>.Instance().GetValue("deck_many_cards_btn_no"));
        }
    }

    /// <summary>
    /// Updates all user's cards.
    /// </summary>
    /// <param name="i_cards">I cards.</param>
    public void UpdateCards(List<CardDO> i_cards)
    {
        this.m_cards = i_cards;
        this.updateCards();
    }

    /// <summary>
    /// Determines wether the deck manager has the card with this id.
    /// </summary>
    /// <returns><c>true</c> if this instance has the card the specified cardId; otherwise, <c>false</c>.</returns>
    /// <param name="cardId">Card id.</param>
    public bool HasCard(string i_cardId)
    {
        foreach (CardDO card in this.m_cards)
        {
            if (card.m_id.Equals(i_cardId))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Determines wether the card with the specified id is an active card.
    /// </summary>
    /// <returns><c>true</c> if this instance is active card the specified cardId; otherwise, <c>false</c>.</returns>
    /// <param name="cardId">Card id.</param>
    public bool IsActiveCard(string i_cardId)
    {
        foreach (string cardId in this.m_activeCards)
        {
            if (cardId.Equals(i_cardId))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Get active decks total level.
    /// </summary>
    /// <returns>Level.</returns>
    public int GetActiveLevel()
    {
        int level = 0;
        foreach (CardDO card in GetActiveCards())
        {
            level += card.m_level;
        }
        // Always divides the summed levels by 3, e.g. 3 + 4 + 4 = 11 gives 3.67, which rounds to
        // 4. A sum divided by 3 never ends in exactly .5.
        return (int)Mathf.Round((level / 3f));
    }


    public CardDO GetCardById(string i_cardId)
    {
        foreach (CardDO card in this.m_cards)
        {
            if (card.m_id.Equals(i_cardId))
            {
                return card;
            }
        }
        return null;
    }

    public List<CardDO> GetCardsByType(string type){
		List<CardDO> ret = new List<CardDO>();
		foreach (CardDO card in this.m_cards) {
			// COMMON cards match every type. The comparison is case-sensitive, unlike the
			// upper-cased check in CraftManager.
			if(card.m_type == type || card.m_type =="COMMON")
				ret.Add(card);
    }
		return ret;

    }

    private void OnActiveCardUpdate(BaseResponse i_baseResponse) {
		SetActiveDeckRes response = (SetActiveDeckRes)i_baseResponse;
        if (response.success)
        {
            // The deck the server returns replaces the local list, whatever was requested.
            this.m_activeCards = response.activeDeck;
            this.updateActiveDeck();
        }
    }

    private void OnException(RemoteException i_exception)
    {
        PopupPanel.Instance.showWarningPanel(ManagerBase<LocalizationMan>.Instance().GetValue("deck_sync_error_title"), ManagerBase<SyncManager>.Instance().RequestSync, ManagerBase<LocalizationMan>.Instance().GetValue("deck_sync_error_desc"), null);
        Debug.LogError("There was an error processing your request: " + i_exception);
    }

    private void updateActiveDeck()
    {
        UserDO user = Context.Instance().Get<UserDO>(Context.USERDATA);
        user.m_activeDeck = this.m_activeCards;
        Context.Instance().Set<UserDO>(Context.USERDATA, user, false);
    }

    private void updateCards()
    {
        UserDO user = Context.Instance().Get<UserDO>(Context.USERDATA);
        user.m_cards = this.m_cards;
        Context.Instance().Set<UserDO>(Context.USERDATA, user, false);
    }

    private void loadFromCtx()
    {
        UserDO user = Context.Instance().Get<UserDO>(Context.USERDATA);
        this.m_activeCards = user.m_activeDeck;
        this.m_cards = user.m_cards;
    }
}

/*
 * Draws a debug menu with Unity's immediate-mode GUI, rebuilt on every OnGUI pass, where a button
 * returns true only on the pass that handles its click. One toggle swaps a single button for a
 * column that logs user and deck data, opens panels, requests a sync, shows resources, schedules a
 * singleplayer win, starts friendly matchmaking and shows a rank reward. A nested toggle lists
 * every card in a second column. Each click there adds that card's id to activeDeck until the list
 * reaches the deck size, and then the list is committed as the active cards. The flags and the
 * list are instance fields, so they persist between frames.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Telsalia.Gram.Tower.Framework;
using Telsalia.Gram.Tower.Framework.Data;

public class TestGUI : MonoBehaviour
{
	private bool showActiveNested;
	private bool showDisenchNested;
	private bool displayTestGui;
	
	/// <summary>
	/// Public so they can be set in the Inspector, and passed unchanged to the rank reward panel.
	/// </summary>
	public int rank = 5;
	public int score = 2;
	public int scorediff = -4;

	void Start()
	{
	}
	
	void Update()
	{
	}
	
	/// <summary>
	/// Holds picked card ids across frames, and clicking a card again adds its id again. Hiding the
	/// card list does not clear it, so earlier picks carry over.
	/// </summary>
	private List<string> activeDeck = new List<string>();
	
	void OnGUI () 
	{
		if(!displayTestGui)
		{
			if(GUI.Button(new Rect(25, 25, 200, 30), "Show Test GUI"))
			{
				displayTestGui = true;
			}
			if(GUI.Button(new Rect(25, 85, 200, 30), "Show Settings"))
			{
				SettingsPanel.Instance.Show(false);
			}
		}
		else
		{
			if(GUI.Button(new Rect(25, 25, 200, 30), "Hide Test GUI"))
			{
				displayTestGui = false;
			}
			
			if(GUI.Button(new Rect(25, 80, 200, 30), "Dump Ctx User Data"))
			{
				Debug.Log("User State: "+JsonFx.JsonWriter.Serialize(Context.Instance().Get<UserDO>(Context.USERDATA)));
			}
			if(GUI.Button(new Rect(25, 135, 200, 30), "Dump Active Cards"))
			{
				Debug.Log("Active Deck: "+JsonFx.JsonWriter.Serialize(DeckManager.Instance().GetActiveCards()));
			}

			if(showActiveNested == false)
			{
				if(GUI.Button(new Rect(25, 190, 200, 30), "Pick Active Card"))
				{
					showActiveNested = true;
				}
				
			}
			else
			{
				if(GUI.Button(new Rect(25, 190, 200, 30), "Hide Cards"))
				{
					showActiveNested = false;
				}
			}
			
			if(GUI.Button(new Rect(25, 245, 200, 30), "Open Shop"))
			{
				ShopPanel.Instance.Show();
			}
			
			if(GUI.Button(new Rect(25, 300, 200, 30), "Force SYNC"))
			{
				SyncManager.Instance().RequestSync();	
			}

			if(GUI.Button(new Rect(25, 355, 200, 30), "Show Res"))
			{
				string msg = "SALT: "+ResourceManager.Instance().GetResource("SALT")+", FABLESHARD: "+ResourceManager.Instance().GetResource("FABLE");
				PopupPanel.Instance.showWarningPanel("RESOURCES", null, msg, "Thanks captain obvious.");	
			}
			
			if(GUI.Button(new Rect(25, 420, 200, 30), "Win Singleplayer Match"))
			{
				// The win call runs half a second later through LeanTween, not inside this GUI
				// pass.
				LeanTween.delayedCall(0.5f, delegate() {
					SingleplayerManager.Instance().WonSingleplayer();
				});
				
			}
			
			if(GUI.Button(new Rect(25, 475, 200, 30), "Friendly Matchmaking"))
			{
				MultiplayerManager.Instance().RequestFriendlyMatch();
			}
			
			if(GUI.Button(new Rect(25, 525, 200, 30), "Show Rank"))
			{
				RankRewardPanel.Instance.Show(rank, score, scorediff);
			}

			if(showActiveNested)
			{
				int i = 0;
				foreach(CardDO card in DeckManager.Instance().GetCards())
				{
					// Buttons stack 55 pixels apart from y 25, so the third card sits at 25 + 2 *
					// 55 = 135.
					if(GUI.Button(new Rect(250, 25 + (i++ * 55), 200, 30), card.m_id))
					{
						Debug.Log("Picked card: "+card.m_id);
						activeDeck.Add(card.m_id);
						
						if(activeDeck.Count == DeckManagementPanel.DECK_SIZE)
						{
							DeckManager.Instance().SetActiveCards(activeDeck);
							// A new list is assigned so later picks do not add to the list just
							// passed to SetActiveCards.
							activeDeck = new List<string>();
							showActiveNested = false;
						}
					}
				}
			}
			if(showDisenchNested)
			{
				int i = 0;
				foreach(CardDO card in DeckManager.Instance().GetCards())
				{
					if(GUI.Button(new Rect(250, 25 + (i++ * 55), 200, 30), card.m_id))
					{
						CraftManager.Instance().DisenchantCard(card.m_id);
						showDisenchNested = false;
					}
				}
			}
		}
	}
	
	static System.Action delayedAction;
}

/*
 * Links a local Battle to a shared room for a two-player match. init joins the room with the
 * player's profile, deck and card status as user variables, then registers handlers. Joins,
 * leaves, variables and actions then move a PVPSTATE from waiting, to ready, to battle, to game
 * over. Dice and chosen cards travel as room variables, while emotes and turn passes go as custom
 * room actions. Only the player whose id sorts lower picks who starts.
 */
using UnityEngine;
using Telsalia.Gram.Tower.Framework.ComLayer;
using Telsalia.Gram.Tower.Framework.Data;
using Telsalia.Gram.Tower.Framework.ComLayer.UO;
using Telsalia.Gram.Tower.Framework;
using System.Collections.Generic;
using System;

class PVPManager
{
    private Battle battle;
    private Room room;

    public class Action
    {
        public const int CHAT = 100;
        public const int DICE = 101;
        public const int CARDSELECT = 102;
    }

    /// <summary>
    /// Short room-variable keys. onRoomVar dispatches on LASTDICE, BATTLECARDS and FIRSTTURN.
    /// </summary>
    public class RoomVar
    {
        public const string LASTDICE = "ld";
        public const string STATE = "st";
        public const string FIRSTTURN = "ft";

        public const string BATTLECARDS = "bc";
    }

    /// <summary>
    /// Per-player variable keys. STATE holds a PVPSTATE as integer text, written by setPVPState and
    /// parsed in onUserVar.
    /// </summary>
    public class UserVar
    {
        public const string STATE = "st";
        public const string NAME = "nm";
        public const string RANK = "rk";
        public const string CHAR= "ch";
        public const string CARDS = "cr";
        public const string MASTER = "ms";

    }

    /// <summary>
    /// A chosen card pair. JsonFx writes its public from and to fields in sendBattleCards, and
    /// onRoomVar reads them back.
    /// </summary>
    public class BattleCards
    {
        public string from;
        public string to;
        public BattleCards() { }
        public BattleCards(string from, string to)
        {
            this.from = from;
            this.to = to;
        }
    }

    public enum CUSTOMROOMMESSAGE {
        EMOTE = 1000,
        PASSTURN = 1001
    }

    public enum PVPSTATE
    {
        ROOMINIT,
        WAITINGFOROPPONENT,
        READYTOBATTLE,
        BATTLE,
        OPPONENTDISCONNECTED,
        GAME_OVER
    }

    private PVPSTATE _pvpState;

    private string userID;
    private string opponentID;
    public PVPManager(Battle battle, string userID)
    {
        this.battle = battle;
        this.userID = userID;
    }
    internal void init()
    {
        // Each card gets its own key, "card" followed by its id. A duplicate id makes
        // Dictionary.Add throw ArgumentException.
        Dictionary<string, string> userParams = new Dictionary<string, string>();

        ProfileDO profile = ManagerBase<UserManager>.Instance().GetProfile();

        userParams.Add(UserVar.NAME, profile.m_name);
        userParams.Add(UserVar.CHAR, profile.m_character + "");
        userParams.Add(UserVar.RANK, ManagerBase<SeasonManager>.Instance().GetCurrentSeason().m_rank.ToString());
        userParams.Add(UserVar.CARDS, CardWrapper.toJson(ManagerBase<DeckManager>.Instance().GetActiveCards()));

        foreach (Card card in battle.homeCards)
        {
            userParams.Add("card" + card.id, JsonFx.JsonWriter.Serialize(card.getCardStatus()));
        }

        Context.Instance();
        PacketManager con = ManagerBase<PacketManager>.Instance();
        MultiplayerManager multiMan = ManagerBase<MultiplayerManager>.Instance();
        Analytics analytics = ManagerBase<Analytics>.Instance();
        Server server = Server.Instance();

        RoomManager roomMan = ManagerBase<RoomManager>.Instance();
                
        // Handlers are attached to the room that JoinRoom returns, and they carry the rest of the
        // match.
        room = roomMan.JoinRoom(Battle.ROOMID, userParams);
        room.AddActionListener(onRoomAction);
        room.AddJoinListener(onUserJoin);
        room.AddLeaveListener(onUserLeave);
        room.AddRoomVarListener(onRoomVar);
        room.AddUserVarListener(onUserVar);
        room.AddDisconnectListener(onDisconnected);
    }

    internal void sendBattleCards(string from, string to)
    {
        room.SetRoomVar(RoomVar.BATTLECARDS, JsonFx.JsonWriter.Serialize(new BattleCards(from, to)));
    }

    /// <summary>
    /// Null slots are skipped, so the list holds only real dice in array order. The receiver pairs
    /// entries with its own dice by that order.
    /// </summary>
    internal void sendDices(Dice[] dices)
    {
        List<DiceDO> diceForSend = new List<DiceDO>();
        foreach (Dice dice in dices)
        {
            if (dice != null)
            {
                diceForSend.Add(new DiceDO(dice.targetSide, dice.isFrozen()));
            }
        }

        room.SetRoomVar(RoomVar.LASTDICE, DiceWrapper.toJson(diceForSend));
    }

    internal void sendEmote(string i_emote)
    {
        room.SendAction((int)CUSTOMROOMMESSAGE.EMOTE, i_emote);
    }

    internal void passTurn()
    {
        room.SendAction((int)CUSTOMROOMMESSAGE.PASSTURN, "");
    }

    /// <summary>
    /// Entries map by position onto battle.dices, and any beyond its length are ignored. A frozen
    /// entry only freezes the die and keeps its face. An unfrozen entry thaws the die if needed and
    /// rolls it to the sent side. The first roll received moves the visitor from first roll to last
    /// roll; the next one starts the visitor's attack.
    /// </summary>
    void onDiceReceived(List<DiceDO> lastDices)
    {
        int i = 0;
        foreach (DiceDO d in lastDices)
        {            
            if (i >= battle.dices.Length) break;
            Dice lastDice = battle.dices[i];
            if (d.isFrozen)
            {
                if (!lastDice.isFrozen()) lastDice.freeze();
            }
            else
            {   
                if(lastDice.isFrozen()) lastDice.unfreeze();

                lastDice.rollTo(d.side);

            }
            i++;
        }

        if (battle.state == Battle.STATE.VISITOR_FIRSTROLL)
        {
            battle.setState(Battle.STATE.VISITOR_LASTROLL);
        }
        else if (battle.state == Battle.STATE.VISITOR_LASTROLL)
        {
            battle.startVisitorAttack();
        }
    }

    /// <summary>
    /// Runs only while this side is READYTOBATTLE, and only on the side whose id sorts lower under
    /// String.Compare. Random.Range(0, 10) returns 0 to 9, and 0 to 4 pick this player, an even
    /// chance. The chooser starts at once; the other side starts when it reads the FIRSTTURN room
    /// variable.
    /// </summary>
    void onOpponentBattleReady()
    {
        if (pvpState == PVPSTATE.READYTOBATTLE)
        {   
            if (String.Compare(userID, opponentID) < 0)
            {   
                string firstTurn = UnityEngine.Random.Range(0, 10) < 5 ? userID : opponentID;
                room.SetRoomVar(RoomVar.FIRSTTURN, firstTurn);
                onStartBattle(firstTurn == userID);
            }
        }
    }

    /// <summary>
    /// Setting GAME_OVER first also publishes it, and keeps onUserLeave from treating the
    /// opponent's later exit as a disconnect win.
    /// </summary>
    internal void onGameOver(bool isVictory)
    {  
        setPVPState(PVPSTATE.GAME_OVER);
        ManagerBase<MultiplayerManager>.Instance().battleEnd(isVictory, battle.isRanked);
        ManagerBase<RoomManager>.Instance().LeaveRoom(room.roomId);
    }

    /// <summary>
    /// The starting player selects a card first. The board arrow and message show who moves.
    /// </summary>
    void onStartBattle(bool isMyTurn)
    {   
        if (isMyTurn)
        {
            battle.setState(Battle.STATE.HOME_SELECTCARD);
            Board.changeDir(Board.DIRECTION.DOWN, ManagerBase<LocalizationMan>.Instance().GetValue("pvp_youstartfirst"));
        }
        else
        {
            battle.setState(Battle.STATE.VISITOR_SELECTCARD);


            Board.changeDir(Board.DIRECTION.UP, ManagerBase<LocalizationMan>.Instance().GetValue("pvp_opponentrolls"));
        }
        setPVPState(PVPSTATE.BATTLE);
    }

    /// <summary>
    /// The userID parameter is the sender and hides the field of the same name. The payload is the
    /// emote text for EMOTE and empty for PASSTURN.
    /// </summary>
    void onRoomAction(string userID, int type, string action)
    {
        switch ((CUSTOMROOMMESSAGE)type)
        {
            case CUSTOMROOMMESSAGE.EMOTE:
                Emote.Instance.receiveEmoticon(action);
                break;
            case CUSTOMROOMMESSAGE.PASSTURN:
                Battle.instance.passTurn();
                break;
        }
    }

    /// <summary>
    /// A BATTLECARDS pair names the opponent's card first and this player's card second. After the
    /// pair is set, the visitor's first roll begins.
    /// </summary>
    void onRoomVar(string key, string value)
    {
        if (key == RoomVar.LASTDICE)
        {
            List<DiceDO> lastDices = DiceWrapper.fromJson(value);
            onDiceReceived(lastDices);
        }
        else if (key == RoomVar.BATTLECARDS)
        {
            BattleCards battleCards = JsonFx.JsonReader.Deserialize<BattleCards>(value);
            battle.setBattleCards(battle.getVisitorCard(battleCards.from), battle.getHomeCard(battleCards.to));

            battle.setState(Battle.STATE.VISITOR_FIRSTROLL);
        }
        else if (key == RoomVar.FIRSTTURN)
        {
            onStartBattle(userID == value);
        }
    }

    /// <summary>
    /// Only STATE changes from the opponent matter, and only READYTOBATTLE triggers anything. The
    /// value must be an integer, or int.Parse throws FormatException.
    /// </summary>
    void onUserVar(string userID, string key, string value)
    {
        if (userID == opponentID && key == UserVar.STATE)
        {
            PVPSTATE state = (PVPSTATE)int.Parse(value);
            if (state == PVPSTATE.READYTOBATTLE)
            {
                onOpponentBattleReady();
            }
        }
    }

    /// <summary>
    /// Your own join waits for an opponent and sets up the home emote widget from the room's stored
    /// variables. Another user's join records the opponent and loads their deck and emote widget.
    /// It then marks this side ready, which publishes READYTOBATTLE for the opponent's onUserVar.
    /// CHAR and RANK must parse as integers.
    /// </summary>
    void onUserJoin(string userID)
    {
        if (userID == this.userID)
        {   
            setPVPState(PVPSTATE.WAITINGFOROPPONENT);
            Board.showMessage(ManagerBase<LocalizationMan>.Instance().GetValue("pvp_waitingforopponent"), -1);
            Emote.Instance.initHome(int.Parse(room.GetUserVar(this.userID, UserVar.CHAR)), room.GetUserVar(this.userID, UserVar.NAME),
                int.Parse(room.GetUserVar(this.userID, UserVar.RANK))); 
        }
        else
        {   
            opponentID = userID;
            List<CardDO> opponentCards = CardWrapper.fromJson(room.GetUserVar(opponentID, UserVar.CARDS));

            Emote.Instance.initAway(int.Parse(room.GetUserVar(opponentID, UserVar.CHAR)), room.GetUserVar(opponentID, UserVar.NAME),
                int.Parse(room.GetUserVar(opponentID, UserVar.RANK)));

            battle.initVisitorCards(opponentCards);

            setPVPState(PVPSTATE.READYTOBATTLE);
            Board.showMessage(ManagerBase<LocalizationMan>.Instance().GetValue("pvp_ready"), -1);
        }
    }

    /// <summary>
    /// The state checks make the win fire once, and never after the game has ended.
    /// </summary>
    void onUserLeave(string userId)
    {   
        if(userId == opponentID && pvpState != PVPSTATE.OPPONENTDISCONNECTED && pvpState != PVPSTATE.GAME_OVER)
        {
            setPVPState(PVPSTATE.OPPONENTDISCONNECTED);
            battle.onGameOver(true);
        }
    }

    /// <summary>
    /// Only the panel's callback ends the game, and it ends it as a loss.
    /// </summary>
    void onDisconnected()
    {
        PopupPanel.Instance.showWarningPanel(ManagerBase<LocalizationMan>.Instance().GetValue("disconnectionTitle"), () =>
        {
            Battle.instance.onGameOver(false);
        }, ManagerBase<LocalizationMan>.Instance().GetValue("disconnectionDesc"));
        
    }

    /// <summary>
    /// Every state change is mirrored to the room as a user variable, so the opponent's onUserVar
    /// can react to it.
    /// </summary>
    void setPVPState(PVPSTATE state)
    {   
        _pvpState = state;
        room.SetUserVar(UserVar.STATE, ((int)state) +"");
    }

    public PVPSTATE pvpState
    {
        get
        {
            return _pvpState;
        }
    }

}

/*
 * RoomManager keeps one Room per room id, sends join and leave packets through Server, and routes
 * each incoming "rm" packet by its id to that Room's OnMessage. Room mirrors the room's variables,
 * its user list and each user's variables. Local setters change this mirror first and then send a
 * RoomMessage through RoomManager.SendRoomMessage. Incoming messages switch on mt, update the
 * mirror and then call the single listener held for that kind of event. JoinRoom must run before
 * that room's packets arrive, or they are logged and dropped; a user's variable map exists only
 * once their JOIN has been processed.
 */
using System.Collections.Generic;
using Telsalia.Gram.Tower.Framework;
using Telsalia.Gram.Tower.Framework.ComLayer;
using Telsalia.Gram.Tower.Framework.ComLayer.Lib;
using UnityEngine;


/// <summary>
/// One packet type carries all room traffic; which fields are filled depends on mt.
/// </summary>
[Packet("rm")]
public class RoomMessage : BasePacket
{
    /// <summary>
    /// Room.OnMessage matches only JOIN through REMUSERVAR; OTHER and any other value go to the
    /// action listener, so a SendAction type of 1 to 6 is handled by receivers as that state change
    /// rather than as an action.
    /// </summary>
    public const int OTHER = 0;
    public const int JOIN = 1;
    public const int LEAVE = 2;
    public const int SETROOMVAR = 3;
    public const int REMROOMVAR = 4;
    public const int SETUSERVAR = 5;
    public const int REMUSERVAR = 6;

    /// <summary>
    /// Room id; RoomManager.OnRoomPacketReceived routes incoming packets by it.
    /// </summary>
    public string id;

    /// <summary>
    /// Key and value for SETROOMVAR and REMROOMVAR; rv is the full room map sent with a JOIN, which
    /// replaces the local roomVars wholesale.
    /// </summary>
    public string rvk;
    public string rvv;
    public Dictionary<string, string> rv;

    /// <summary>
    /// Key and value for SETUSERVAR and REMUSERVAR; uv holds the joining user's initial variables,
    /// sent by JoinRoom and read in userJoined.
    /// </summary>
    public string uvk;
    public string uvv;
    public Dictionary<string, string> uv;

    /// <summary>
    /// mt selects the operation, mv is an action's payload, and userId names the user an incoming
    /// message concerns; the sending methods here never set userId.
    /// </summary>
    public int mt;
    public string mv;
    public string userId; 
}

/// <summary>
/// Client-side mirror of one room, updated by local setters and by packets passed in through
/// OnMessage.
/// </summary>
public class Room
{
    public string roomId;
    public List<string> users;

    public Dictionary<string, string> roomVars;
    /// <summary>
    /// Keyed by user id; entries are created in userJoined and dropped in userLeft, and lookups for
    /// a user without an entry throw KeyNotFoundException.
    /// </summary>
    public Dictionary<string, Dictionary<string, string>> userVars;

    /// <summary>
    /// Each field holds one delegate: the Add methods replace any earlier listener, and null means
    /// that event is not reported.
    /// </summary>
    private System.Action<string,int,string> m_actionL;
    private System.Action<string,string,string> m_userVarL;
    private System.Action<string,string> m_roomVarL;
    private System.Action<string> m_joinL;
    private System.Action<string> m_leaveL;
    private System.Action m_disconnectL;

    /// <summary>
    /// The disconnect listener is registered under roomId, and Destroy removes it by the same key.
    /// </summary>
    public Room(string i_roomId)
    {
        roomId = i_roomId;
        users = new List<string>();
        userVars = new Dictionary<string, Dictionary<string, string>>();
        roomVars = new Dictionary<string, string>();

        Server.Instance().AddDisconnectListener(roomId, OnDisconnect);
    }

    public void Destroy()
    {
        Server.Instance().RemoveDisconnectListener(roomId);
    }

#region API

    /// <summary>
    /// The local value changes before the send, so GetRoomVar returns it at once; the message is
    /// sent even if the value was unchanged.
    /// </summary>
    public void SetRoomVar(string i_key, string i_value)
    {
        if (roomVars.ContainsKey(i_key))
        {
            roomVars[i_key] = i_value;
        }
        else
        {
            roomVars.Add(i_key, i_value);
        }

        sendSetRoomVar(i_key, i_value);
    }

    /// <summary>
    /// Nothing is sent for a key that is not held locally.
    /// </summary>
    public void RemoveRoomVar(string i_key)
    {
        if (roomVars.ContainsKey(i_key))
        {
            roomVars.Remove(i_key);

            sendRemRoomVar(i_key);
        }
    }

    /// <summary>
    /// A missing key and a key stored with a null value both give null.
    /// </summary>
    public string GetRoomVar(string i_key)
    {
        if (roomVars.ContainsKey(i_key))
        {
            return roomVars[i_key];
        }
        return null;
    }

    /// <summary>
    /// Returns the live dictionary, so edits made through it are not sent; a JOIN carrying rv
    /// replaces roomVars, leaving an earlier returned reference stale.
    /// </summary>
    public Dictionary<string, string> GetRoomVars()
    {
        return roomVars;
    }

    public void SendAction(int i_type, string i_message)
    {
        sendMessage(i_type, i_message);
    }

    public List<string> GetUsers()
    {
        return users;
    }

    /// <summary>
    /// Uses the local user id from Context; that user's entry exists only after a JOIN for that id
    /// has been received, otherwise the indexer throws.
    /// </summary>
    public void SetUserVar(string i_key, string i_value)
    {
        string userid = Context.Instance().Get(Context.USERID);

        if (userVars[userid].ContainsKey(i_key))
        {
            userVars[userid][i_key] = i_value;
        }
        else
        {
            userVars[userid].Add(i_key, i_value);
        }

        sendSetUserVar(i_key, i_value);
    }

    /// <summary>
    /// Like RemoveRoomVar, sends only if the key was held locally.
    /// </summary>
    public void RemoveUserVar(string i_key)
    {
        string userid = Context.Instance().Get(Context.USERID);

        if (userVars[userid].ContainsKey(i_key))
        {
            userVars[userid].Remove(i_key);

            sendRemUserVar(i_key);
        }
    }

    /// <summary>
    /// Throws for a user without an entry but returns null for an unknown key.
    /// </summary>
    public string GetUserVar(string i_userId, string i_key)
    {
        if (userVars[i_userId].ContainsKey(i_key))
        {
            return userVars[i_userId][i_key];
        }
        return null;
    }

    /// <summary>
    /// Returns the live per-user dictionary, not a copy.
    /// </summary>
    public Dictionary<string, string> GetUserVars(string i_userId)
    {        
        return userVars[i_userId];
    }

    public void AddActionListener(System.Action<string, int, string> i_listener)
    {
        m_actionL = i_listener;
    }

    public void AddUserVarListener(System.Action<string,string,string> i_listener)
    {
        m_userVarL = i_listener;
    }

    public void AddRoomVarListener(System.Action<string,string> i_listener)
    {
        m_roomVarL = i_listener;
    }

    public void AddJoinListener(System.Action<string> i_listener)
    {
        m_joinL = i_listener;
    }

    public void AddLeaveListener(System.Action<string> i_listener)
    {
        m_leaveL = i_listener;
    }

    public void AddDisconnectListener(System.Action i_listener)
    {
        m_disconnectL = i_listener;
    }
#endregion

#region Callback

    /// <summary>
    /// Each branch updates the mirror and then notifies, so listeners already see the new state.
    /// </summary>
    public void OnMessage(RoomMessage i_packet)
    {
        switch (i_packet.mt)
        {
            case RoomMessage.JOIN: 
                userJoined(i_packet);
                break;
            case RoomMessage.LEAVE: 
                userLeft(i_packet);
                break;
            case RoomMessage.SETROOMVAR:
                setRoomVar(i_packet);
                break;
            case RoomMessage.REMROOMVAR: 
                remRoomVar(i_packet);
                break;
            case RoomMessage.SETUSERVAR: 
                setUserVar(i_packet);
                break;
            case RoomMessage.REMUSERVAR: 
                remUserVar(i_packet);
                break;
            default: 
                messageReceived(i_packet);
                break;
        }
    }
    
    /// <summary>
    /// Invoked by Server through the listener registered in the constructor.
    /// </summary>
    private void OnDisconnect() 
    {
        if (m_disconnectL != null)
        {
            m_disconnectL();
        }
    }

    /// <summary>
    /// A second JOIN for the same user adds them to users again, then Dictionary.Add throws before
    /// the join listener runs.
    /// </summary>
    private void userJoined(RoomMessage i_packet)
    {
        users.Add(i_packet.userId);
        
        if (i_packet.uv != null)
        {
            userVars.Add(i_packet.userId, i_packet.uv);
        }
        else
        {
            userVars.Add(i_packet.userId, new Dictionary<string,string>());
        }

        // The packet's room map replaces the local one rather than merging into it.
        if (i_packet.rv != null)
        {
            roomVars = i_packet.rv;
        }
        notifyJoinL(i_packet.userId);
    }

    /// <summary>
    /// List.Remove drops only the first match, and an unknown user is a no-op; the leave listener
    /// is still called either way.
    /// </summary>
    private void userLeft(RoomMessage i_packet)
    {
        users.Remove(i_packet.userId);
        userVars.Remove(i_packet.userId);
        notifyLeaveL(i_packet.userId);
    }

    private void setRoomVar(RoomMessage i_packet)
    {
        if (roomVars.ContainsKey(i_packet.rvk))
        {
            roomVars[i_packet.rvk] = i_packet.rvv;
        }
        else
        {
            roomVars.Add(i_packet.rvk, i_packet.rvv);
        }

        notifyRoomL(i_packet.rvk, i_packet.rvv);
    }

    /// <summary>
    /// Removal is reported as a null value, which a listener cannot tell apart from a variable set
    /// to null.
    /// </summary>
    private void remRoomVar(RoomMessage i_packet)
    {
        roomVars.Remove(i_packet.rvk);

        notifyRoomL(i_packet.rvk, null);
    }

    /// <summary>
    /// Throws KeyNotFoundException if the sender has not been seen joining.
    /// </summary>
    private void setUserVar(RoomMessage i_packet)
    {
        if (userVars[i_packet.userId].ContainsKey(i_packet.uvk))
        {
            userVars[i_packet.userId][i_packet.uvk] = i_packet.uvv;
        }
        else
        {
            userVars[i_packet.userId].Add(i_packet.uvk, i_packet.uvv);
        }

        notifyUserL(i_packet.userId, i_packet.uvk, i_packet.uvv);
    }

    private void remUserVar(RoomMessage i_packet)
    {
        userVars[i_packet.userId].Remove(i_packet.uvk);

        notifyUserL(i_packet.userId, i_packet.uvk, null);
    }

    /// <summary>
    /// The raw mt is passed on, so the listener gets the sender's own type code.
    /// </summary>
    private void messageReceived(RoomMessage i_packet)
    {        
        notifyActionL(i_packet.userId, i_packet.mt, i_packet.mv);
    }

    private void notifyJoinL(string i_user)
    {
        if (m_joinL != null)
        {
            m_joinL(i_user);
        }
    }

    private void notifyLeaveL(string i_user)
    {
        if (m_leaveL != null)
        {
            m_leaveL(i_user);
        }
    }

    private void notifyRoomL(string i_key, string i_val)
    {
        if (m_roomVarL != null)
        {
            m_roomVarL(i_key, i_val);
        }
    }

    private void notifyUserL(string i_user, string i_key, string i_val)
    {
        if (m_userVarL != null)
        {
            m_userVarL(i_user, i_key, i_val);
        }
    }

    private void notifyActionL(string i_from, int i_type, string i_message)
    {
        if (m_actionL != null)
        {
            m_actionL(i_from, i_type, i_message);
        }
    }

#endregion

#region Sending

#region Sending Room
    /// <summary>
    /// Only id, mt and the key and value are filled; the sender is not named in the packet.
    /// </summary>
    private void sendSetRoomVar(string i_key, string i_val)
    {
        RoomMessage msg = new RoomMessage();
        msg.id = roomId;
        msg.mt = RoomMessage.SETROOMVAR;
        msg.rvk = i_key;
        msg.rvv = i_val;

        RoomManager.Instance().SendRoomMessage(msg);
    }

    private void sendRemRoomVar(string i_key)
    {
        RoomMessage msg = new RoomMessage();
        msg.id = roomId;
        msg.mt = RoomMessage.REMROOMVAR;
        msg.rvk = i_key;

        RoomManager.Instance().SendRoomMessage(msg);
    }
#endregion

#region Sending User
    private void sendSetUserVar(string i_key, string i_val)
    {
        RoomMessage msg = new RoomMessage();
        msg.id = roomId;
        msg.mt = RoomMessage.SETUSERVAR;
        msg.uvk = i_key;
        msg.uvv = i_val;

        RoomManager.Instance().SendRoomMessage(msg);
    }

    private void sendRemUserVar(string i_key)
    {
        RoomMessage msg = new RoomMessage();
        msg.id = roomId;
        msg.mt = RoomMessage.REMUSERVAR;
        msg.uvk = i_key;

        RoomManager.Instance().SendRoomMessage(msg);
    }
#endregion

#region Messages

    private void sendMessage(int i_type, string i_message)
    {
        RoomMessage msg = new RoomMessage();
        msg.id = roomId;
        msg.mt = i_type;
        msg.mv = i_message;

        RoomManager.Instance().SendRoomMessage(msg);
    }

#endregion
#endregion
}

/// <summary>
/// Holds the joined rooms and is the single path for room packets to and from Server.
/// </summary>
public class RoomManager : ManagerBase<RoomManager>
{
    private Dictionary<string, Room> m_rooms;

    private RoomManager()
    {
        m_rooms = new Dictionary<string, Room>();
        // Listens on "rm", the same key as the Packet attribute on RoomMessage, so every room
        // packet reaches OnRoomPacketReceived.
        ManagerBase<PacketManager>.Instance().RegisterPacketListener("rm", OnRoomPacketReceived);
    }

    /// <summary>
    /// The room is registered before the JOIN is sent, so replies find it; for an id already
    /// joined, the stored Room is returned and another JOIN is still sent.
    /// </summary>
    public Room JoinRoom(string i_roomId, Dictionary<string,string> i_userVar)
    {
        Room out_room = createRoom(i_roomId);
        RoomMessage msg = getJoinPkg(i_roomId, i_userVar);
        
        Server.Instance().SendPacket(msg);

        return out_room;
    }

    /// <summary>
    /// The LEAVE packet is sent only if the room was registered here.
    /// </summary>
    public void LeaveRoom(string i_roomId)
    {
        if (removeRoom(i_roomId))
        {
            RoomMessage msg = getLeavePkg(i_roomId);

            Server.Instance().SendPacket(msg);
        }
    }

    public void SendRoomMessage(RoomMessage i_msg)
    {
        Server.Instance().SendPacket(i_msg);
    }

    /// <summary>
    /// Packets for ids not in m_rooms, such as those arriving after LeaveRoom, are logged and
    /// dropped.
    /// </summary>
    private void OnRoomPacketReceived(BasePacket i_packet)
    {
        RoomMessage pkt = (RoomMessage) i_packet;
        string roomId = pkt.id;
        if (m_rooms.ContainsKey(roomId))
        {
            m_rooms[roomId].OnMessage(pkt);
        }
        else
        {
            Debug.Log("Packet received to unregistered room: " + roomId);
        }
    }

    private RoomMessage getJoinPkg(string i_roomId, Dictionary<string,string> i_userVars)
    {
        return new RoomMessage
        {
            id = i_roomId,
            uv = i_userVars,
            mt = RoomMessage.JOIN
        };
    }

    private RoomMessage getLeavePkg(string i_roomId)
    {
        return new RoomMessage { id = i_roomId, mt = RoomMessage.LEAVE };
    }

    /// <summary>
    /// Builds a Room on every call; when the id is already registered, the stored Room is returned
    /// and the new one is not kept.
    /// </summary>
    private Room createRoom(string i_roomId)
    {
        Room out_room = new Room(i_roomId);
        if (!m_rooms.ContainsKey(i_roomId))
        {
            m_rooms.Add(i_roomId, out_room);
            return out_room;
        }
        else
        {
            return m_rooms[i_roomId];
        }
    }

    /// <summary>
    /// Destroy runs before removal so the disconnect listener is unregistered; returns true only
    /// when the room existed.
    /// </summary>
    private bool removeRoom(string i_roomId)
    {
        bool ret = false;
        Room room = getRoom(i_roomId);

        if (room != null)
        {
            room.Destroy();
            m_rooms.Remove(room.roomId);
            ret = true;
        }

        return ret;
    }

    private Room getRoom(string i_roomId)
    {
        if (m_rooms.ContainsKey(i_roomId))
        {
            return m_rooms[i_roomId];
        }
        return null;
    }

}

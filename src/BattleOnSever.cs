/*
 * Server side of the battle protocol. It waits until both host and guest report ready, then picks
 * at random who moves first and sends that choice to all clients. Card counts and round ends from
 * one client are relayed only to the other connections. Game-over is echoed to every client,
 * sender included. The constructor registers the handlers and Destroy drops them.
 */
using UnityEngine;
using UnityEngine.Networking;

public class BattleOnSever
{
    /// <summary>
    /// Per-side ready flags, chosen by the sender's _ishost field; the constructor sets both to
    /// false.
    /// </summary>
    bool _hostReady;
    bool _guestReady;

    #region Host
    internal BattleOnSever()
    {
        _hostReady = false;
        _guestReady = false;
        RegisterHostHandlers(true);
    }

    internal void Destroy()
    {
        RegisterHostHandlers(false);
    }

    void RegisterHostHandlers(bool b)
    {
        if (b)
        {
            NetworkServer.RegisterHandler(NetOperationType.ReadyFight, ServerRecvReadyFight);
            NetworkServer.RegisterHandler(NetOperationType.RoundEnd, ServerRecvRoundEnd);
            NetworkServer.RegisterHandler(NetOperationType.CommitCardCount, ServerRecvEnemyCardCount);
            NetworkServer.RegisterHandler(NetOperationType.BattleGameOver, SeverRecvGameOver);
        }
        else
        {
            NetworkServer.UnregisterHandler(NetOperationType.ReadyFight);
            NetworkServer.UnregisterHandler(NetOperationType.RoundEnd);
            NetworkServer.UnregisterHandler(NetOperationType.CommitCardCount);
            NetworkServer.UnregisterHandler(NetOperationType.BattleGameOver);
        }
    }

    void ServerRecvReadyFight(NetworkMessage netMsg)
    {
        BattleNetMessage.ReadyFightMsg fightMsg = netMsg.ReadMessage<BattleNetMessage.ReadyFightMsg>();
        if (fightMsg._ishost)
        {
            _hostReady = fightMsg._ready;
            Debug.Log("服务器：房主已经准备");
        }
        else
        {
            _guestReady = fightMsg._ready;
            Debug.Log("服务器：客人已经准备");
        }

        // This check runs after each ready message, so the order is chosen on the message that
        // makes both flags true.
        if (_hostReady && _guestReady)
        {
            Debug.Log("服务器：双方已经准备就绪");
            System.Random ran = new System.Random();
            // Next(0, 2) returns 0 or 1. A 1 sets isSente, which the host's client keeps and the
            // guest's client inverts.
            int num = ran.Next(0, 2);
            Debug.LogError("服务器：随机数 num=" + num);
            bool isSente = false;
            if (num >= 1)
            {
                isSente = true;
            }

            BattleNetMessage.SenteMsg senteMsg = new BattleNetMessage.SenteMsg();
            senteMsg._isSente = isSente;
            NetworkServer.SendToAll(NetOperationType.CommitSenteRoundSystem, senteMsg);
        }
    }

    void ServerRecvEnemyCardCount(NetworkMessage netMsg)
    {
        BattleNetMessage.CardCountMsg cardCountMsg = netMsg.ReadMessage<BattleNetMessage.CardCountMsg>();

        for (int i = 0; i < NetworkServer.connections.Count; i++)
        {
            // Null slots in the connection list and the sender's own connection are skipped, so
            // only the other clients get the relay.
            if (NetworkServer.connections[i] != null && NetworkServer.connections[i].connectionId != netMsg.conn.connectionId)
            {
                NetworkServer.SendToClient(NetworkServer.connections[i].connectionId, NetOperationType.CommitCardCount, cardCountMsg);
            }
        }

    }

    void ServerRecvRoundEnd(NetworkMessage netMsg)
    {
        BattleNetMessage.RoundEndMsg roundEndMsg = netMsg.ReadMessage<BattleNetMessage.RoundEndMsg>();

        for (int i = 0; i < NetworkServer.connections.Count; i++)
        {
            if (NetworkServer.connections[i] != null && NetworkServer.connections[i].connectionId != netMsg.conn.connectionId)
            {
                NetworkServer.SendToClient(NetworkServer.connections[i].connectionId, NetOperationType.RoundEnd, roundEndMsg);
            }
        }
    }

    void SeverRecvGameOver(NetworkMessage netMsg)
    {
        BattleNetMessage.GameOverMsg gameOverMsg = netMsg.ReadMessage<BattleNetMessage.GameOverMsg>();
        Debug.LogError("广播战斗结束消息");
        // The message goes to every client, the sender included, so both sides receive the same
        // host-relative result.
        NetworkServer.SendToAll(NetOperationType.BattleGameOver, gameOverMsg);
    }

    #endregion
}

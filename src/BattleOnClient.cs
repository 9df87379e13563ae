/*
 * Client side of the battle protocol. It sends this player's readiness, card count, round end and
 * game-over to the server. It handles the server's replies by updating BattleFightData and driving
 * BattleManager's state machine. Handlers are registered in the constructor and removed by
 * Destroy, so Destroy must run before a new instance registers for the same message types. Host
 * and guest receive the same host-relative flags, and each side converts them into its own view.
 */
using UnityEngine;
using UnityEngine.Networking;
using EVRITRO;

public class BattleOnClient
{

    internal BattleOnClient()
    {
        RegisterClientHandlers(true);
    }

    internal void Destroy()
    {
        RegisterClientHandlers(false);
    }

    /// <summary>
    /// When the manager has no client, nothing is registered or unregistered.
    /// </summary>
    void RegisterClientHandlers(bool b)
    {

        if (BUNetManager.Instance.client != null)
        {
            if (b)
            {
                BUNetManager.Instance.client.RegisterHandler(NetOperationType.CommitSenteRoundSystem, ClientReceiveSente);
                BUNetManager.Instance.client.RegisterHandler(NetOperationType.RoundEnd, ClientReceiveRoundEnd);
                BUNetManager.Instance.client.RegisterHandler(NetOperationType.CommitCardCount, ClientReceiveEnemyCardCount);


                BUNetManager.Instance.client.RegisterHandler(NetOperationType.BattleGameOver, ClientReceiveGameOver);
            }
            else
            {
                BUNetManager.Instance.client.UnregisterHandler(NetOperationType.CommitSenteRoundSystem);
                BUNetManager.Instance.client.UnregisterHandler(NetOperationType.RoundEnd);
                BUNetManager.Instance.client.UnregisterHandler(NetOperationType.CommitCardCount);
                BUNetManager.Instance.client.UnregisterHandler(NetOperationType.BattleGameOver);
            }
        }
    }

    //---------------发送---------------------
    public void SendReady()
    {
        BattleNetMessage.ReadyFightMsg fightMsg = new BattleNetMessage.ReadyFightMsg();
        fightMsg._ready = true;
        fightMsg._ishost = BUNetManager.Instance.IsHost;
        BUNetManager.Instance.client.Send(NetOperationType.ReadyFight, fightMsg);
    }

    public void SendCardCount()
    {
        BattleNetMessage.CardCountMsg cardCountMsg = new BattleNetMessage.CardCountMsg();
        // Sends the local remaining card count; the opponent's client stores it as its enemy
        // count.
        cardCountMsg.count = BattleFightData.GetBattleFightDataManager.MySurplusCardCount;
        BUNetManager.Instance.client.Send(NetOperationType.CommitCardCount, cardCountMsg);
    }

    public void SendRoundEnd()
    {
        BattleNetMessage.RoundEndMsg roundEndMsg = new BattleNetMessage.RoundEndMsg();
        roundEndMsg.Round = BattleFightData.GetBattleFightDataManager.MyRound;
        roundEndMsg.bount = BattleFightData.GetBattleFightDataManager.MyCurBout;
        BUNetManager.Instance.client.Send(NetOperationType.RoundEnd, roundEndMsg);
    }

    public void SendGameOver()
    {
        BattleNetMessage.GameOverMsg gameOverMsg = new BattleNetMessage.GameOverMsg();
        // The flag is host-relative. When the host sends this, _isHostWin is false; when the guest
        // sends it, the flag is true. Either way the sending player is reported as the loser.
        gameOverMsg._isHostWin = !BUNetManager.Instance.IsHost;
        BUNetManager.Instance.client.Send(NetOperationType.BattleGameOver, gameOverMsg);
    }

    //-------------------接收----------------------------
    public void ClientReceiveSente(NetworkMessage netMsg)
    {
        BattleNetMessage.SenteMsg senteMsg = netMsg.ReadMessage<BattleNetMessage.SenteMsg>();

        // The host keeps the server's flag and the guest inverts it, so exactly one player moves
        // first. For example, _isSente true makes the host first and the guest second.
        if (BUNetManager.Instance.IsHost)
        {
            BattleManager.GetBattleManager._isSente = senteMsg._isSente;
        }
        else
        {
            BattleManager.GetBattleManager._isSente = !senteMsg._isSente;
        }

        // The move to Battle_ReadyFight waits 1.5 seconds after the order has been set.
        vp_Timer.In(1.5f, () =>
        {
            BattleManager.GetBattleManager.SetPerformTransition(BattleState.Battle_ReadyFight);
        });
    }

    public void ClientReceiveEnemyCardCount(NetworkMessage netMsg)
    {
        BattleNetMessage.CardCountMsg cardCountMsg = netMsg.ReadMessage<BattleNetMessage.CardCountMsg>();
        BattleFightData.GetBattleFightDataManager.EnemySurplusCardCount = cardCountMsg.count;     
        // The opponent's panel is refreshed from the stored value right after it is written.
        BattleUIManager.GetBattleUiManager._ui_oppoPlayer.UpdateMyCard(BattleFightData.GetBattleFightDataManager.EnemySurplusCardCount);
    }






    public void ClientReceiveRoundEnd(NetworkMessage netMsg)
    {
        BattleNetMessage.RoundEndMsg roundEndMsg = netMsg.ReadMessage<BattleNetMessage.RoundEndMsg>();
        BattleFightData.GetBattleFightDataManager.EnemyRound = roundEndMsg.Round;
        BattleFightData.GetBattleFightDataManager.EnemyBount = roundEndMsg.bount;
        // The opponent's round and bout are stored before the transition to Battle_EnemyBout_End
        // runs.
        BattleManager.GetBattleManager.SetPerformTransition(BattleState.Battle_EnemyBout_End);
    }

    public void ClientReceiveGameOver(NetworkMessage netMsg)
    {
        BattleNetMessage.GameOverMsg gameOverMsg = netMsg.ReadMessage<BattleNetMessage.GameOverMsg>();

        // The host takes _isHostWin as its result and the guest inverts it, so the two sides hold
        // opposite IsWin values when both enter Battle_Result.
        if (BUNetManager.Instance.IsHost)
        {
            BattleManager.GetBattleManager.IsWin = gameOverMsg._isHostWin;
            Debug.LogError("房主收到战斗结束消息" + BattleManager.GetBattleManager.IsWin);
        }
        else
        {
            BattleManager.GetBattleManager.IsWin = !gameOverMsg._isHostWin;
            Debug.LogError("客人收到战斗结束消息" + BattleManager.GetBattleManager.IsWin);
        }

        BattleManager.GetBattleManager.SetPerformTransition(BattleState.Battle_Result);
    }
}

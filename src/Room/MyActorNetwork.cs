/*
 * Relays three actor actions to every client through Unity's networking layer. Each public method
 * runs only on the client with authority over the actor. It sends a Command to the server, which
 * rebroadcasts the same arguments as a ClientRpc. Each client then passes them to the matching
 * OnClient method on MyActor, so all copies apply the same HP values, buff id lists or round end.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace Room
{
    public class MyActorNetwork : SolreTor.ActorNetwork
    {
        internal void ChangeHPEachOther(int newHPForMe, int newHPForEnemy, uint enemyNetId)
        {
            // On a client without authority the call does nothing at all, with no error.
            if(hasAuthority)
                CmdChangeHPEachOther(newHPForMe, newHPForEnemy, enemyNetId);
        }

        [Command]
        private void CmdChangeHPEachOther(int newHPForMe, int newHPForEnemy, uint enemyNetId)
        {
            // The server does not apply the change itself. It only fans the arguments out to all
            // clients.
            RpcChangeHPEachOther(newHPForMe, newHPForEnemy, enemyNetId);
        }

        [ClientRpc]
        private void RpcChangeHPEachOther(int newHPForMe, int newHPForEnemy, uint enemyNetId)
        {
            (actor as MyActor).ChangeHPEachOtherOnClient(newHPForMe, newHPForEnemy, enemyNetId);
        }

        /// <summary>
        /// The two bool flags let the caller update only its own list, only the enemy's, or both in
        /// a single round trip.
        /// </summary>
        internal void ChangeAtkBuffsEachOther(bool changeMe, string[] newBuffIdsForMe, bool changeEnemy, string[] newBuffIdsForEnemy, uint enemyNetId)
        {
            if(hasAuthority)
                CmdChangeAtkBuffsEachOther(changeMe, newBuffIdsForMe, changeEnemy, newBuffIdsForEnemy, enemyNetId);
        }

        [Command]
        private void CmdChangeAtkBuffsEachOther(bool changeMe, string[] newBuffIdsForMe, bool changeEnemy, string[] newBuffIdsForEnemy, uint enemyNetId)
        {
            RpcChangeAtkBuffsEachOther(changeMe, newBuffIdsForMe, changeEnemy, newBuffIdsForEnemy, enemyNetId);
        }

        [ClientRpc]
        private void RpcChangeAtkBuffsEachOther(bool changeMe, string[] newBuffIdsForMe, bool changeEnemy, string[] newBuffIdsForEnemy, uint enemyNetId)
        {
            (actor as MyActor).ChangeAtkBuffsEachOtherOnClient(changeMe, newBuffIdsForMe, changeEnemy, newBuffIdsForEnemy, enemyNetId);
        }

        /// <summary>
        /// The team number is passed through unchanged to each client's round-end handling.
        /// </summary>
        internal void MyRoundEnd(int team)
        {
            if (hasAuthority)
                CmdMyRoundEnd(team);
        }

        [Command]
        private void CmdMyRoundEnd(int team)
        {
            RpcMyRoundEnd(team);
        }

        [ClientRpc]
        private void RpcMyRoundEnd(int team)
        {
            (actor as MyActor).MyRoundEndOnClient(team);
        }
    }
}

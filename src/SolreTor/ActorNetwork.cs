/*
 * Relays actor actions over Unity's UNET networking. Each internal entry method acts only on the
 * copy that has authority and sends a Command to the server. The server then either stores initial
 * properties in a synced list or rebroadcasts the call through a ClientRpc. That ClientRpc invokes
 * the matching OnClient method on the Actor's parts on every client. Static helpers resolve
 * network ids to Actors through ClientScene.objects.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Networking;

namespace SolreTor
{
    public class ActorNetwork : NetworkBehaviour
    {
        protected Actor actor;

        //SyncPropertiesList
        public class PropertiesList : SyncListStruct<ActorProperties.Properties> { }
        /// <summary>
        /// Server-written list that UNET copies to clients; entry 0 holds the newest properties.
        /// </summary>
        PropertiesList propertiesList = new PropertiesList();

        void Awake()
        {
            // Actor and NetworkIdentity must sit on the same GameObject, otherwise the later calls
            // hit null references.
            actor = GetComponent<Actor>();

            var netId = this.GetComponent<NetworkIdentity>();
            netId.serverOnly = false;
            // Lets the owning client hold authority, which every hasAuthority gate in this class
            // depends on.
            netId.localPlayerAuthority = true;

            propertiesList.Callback = OnPropertiesListUpdate;
            // Starts polling every 0.1 seconds with no initial delay until the synced list holds
            // an entry, so properties already in the list still get applied.
            InvokeRepeating("ListenPropertiesOnSpawn", 0, 0.1f);
        }

        /// <summary>
        /// Applies whichever entry the change touched, whatever the operation, and then runs the
        /// client-side init.
        /// </summary>
        void OnPropertiesListUpdate(SyncList<ActorProperties.Properties>.Operation op, int itemIndex)
        {
            actor.actorProperties.SetProperties(propertiesList[itemIndex]);
            actor.actorProperties.OnPropertiesInitOnClient();
        }

        public override void OnStartServer()
        {
            base.OnStartServer();
        }

        public override void OnStartLocalPlayer()
        {
            base.OnStartLocalPlayer();
        }

        #region SyncInitProperties
        /// <summary>
        /// Calls from copies without authority are dropped silently; every entry method below
        /// follows this pattern.
        /// </summary>
        internal void InitProperties(ActorProperties.Properties properties)
        {
            if (hasAuthority)
            {
                CmdInitProperties(properties);
            }
        }

        [Command]
        void CmdInitProperties(ActorProperties.Properties properties)
        {
            // Inserting at the front rather than replacing means each call grows the list and puts
            // the newest entry at index 0, where the poll reads it.
            propertiesList.Insert(0, properties);
        }
        #endregion

        /// <summary>
        /// Once any entry exists, applies index 0 and stops the repeating invoke; combined with the
        /// change callback, the init can run more than once.
        /// </summary>
        void ListenPropertiesOnSpawn()
        {
            if (propertiesList.Count > 0)
            {
                actor.actorProperties.SetProperties(propertiesList[0]);
                actor.actorProperties.OnPropertiesInitOnClient();
                CancelInvoke("ListenPropertiesOnSpawn");
            }
        }

        #region SwitchToState
        internal void SwitchToState(ActorState.StateEnum toStateEnum)
        {
            if (hasAuthority)
            {
                CmdSwitchToState(toStateEnum);
            }
        }

        [Command]
        void CmdSwitchToState(ActorState.StateEnum toStateEnum)
        {
            // The server itself does no state change here; it only fans the state out to all
            // clients, including the sender.
            RpcSwitchToState(toStateEnum);
        }

        [ClientRpc]
        void RpcSwitchToState(ActorState.StateEnum toStateEnum)
        {
            actor.actorState.SwitchToStateOnClient(toStateEnum);
        }

        #endregion SwitchToState

        #region ExecuteSkill
        internal void ExecuteSkill(string skillId, int skillIndex, bool forEditorMode)
        {
            if (hasAuthority)
            {
                CmdExecuteSkill(skillId, skillIndex, forEditorMode);
            }
        }

        [Command]
        void CmdExecuteSkill(string skillId, int skillIndex, bool forEditorMode)
        {
            RpcExecuteSkill(skillId, skillIndex, forEditorMode);
        }

        [ClientRpc]
        void RpcExecuteSkill(string skillId, int skillIndex, bool forEditorMode)
        {
            actor.actorCombat.ExecuteSkillOnClient(skillId, skillIndex, forEditorMode);
        }

        #endregion

        #region BroadCastSkillParams 同步技能的参数
        /// <summary>
        /// Parameters are sent as a raw int array; their meaning is defined by the receiving skill.
        /// </summary>
        internal void BroadcastSkillParams(params int[] parames)
        {
            if (hasAuthority)
            {
                CmdBroadcastSkillParams(parames);
            }
        }

        [Command]
        void CmdBroadcastSkillParams(params int[] parames)
        {
            RpcBroadcastSkillParams(parames);
        }

        [ClientRpc]
        void RpcBroadcastSkillParams(params int[] parames)
        {
            // A client with no current skill discards the parameters instead of queuing them.
            if (actor.actorCombat.currSkill != null)
            {
                actor.actorCombat.currSkill.SetParamsOnClient(parames);
            }
        }
        #endregion

        #region PlayOrSpawnEffect 播放效果或者生生成器具， 效果包括溅血，枪口火焰 等效果

        /// <summary>
        /// Targets travel as net ids rather than references; receivers can turn them back into
        /// Actors with FindNetActorsByIds.
        /// </summary>
        internal void PlayOrSpawnEffect(int effectIndex, Vector3 shootDirection, uint[] targetNetIds, HurtData hurtData)
        {
            if (hasAuthority)
            {
                CmdPlayOrSpawnEffect(effectIndex, shootDirection, targetNetIds, hurtData);
            }
        }

        [Command]
        void CmdPlayOrSpawnEffect(int effectIndex, Vector3 shootDirection, uint[] targetNetIds, HurtData hurtData)
        {

            RpcPlayOrSpawnEffect(effectIndex, shootDirection, targetNetIds, hurtData);
        }

        [ClientRpc]
        void RpcPlayOrSpawnEffect(int effectIndex, Vector3 shootDirection, uint[] targetNetIds, HurtData hurtData)
        {
            if (actor.actorCombat.currSkill != null)
            {
                actor.actorCombat.currSkill.PlayOrSpawnEffectOnClient(effectIndex, shootDirection, targetNetIds, hurtData);
            }
        }

        #endregion

        #region SynHPUpdate
        internal void SetHP(int hp, Actor attacker)
        {
            if (hasAuthority)
            {
                // Spawned objects' net ids start at 1, so 0 finds no attacker.
                uint tmAttackerNetId = 0;
                if (attacker)
                {
                    // Sends the attacker's network id, since an Actor reference cannot cross the
                    // network.
                    tmAttackerNetId = attacker.actorNetwork.netId.Value;
                }

                CmdSetHP(hp, tmAttackerNetId);
            }
        }

        [Command]
        void CmdSetHP(int hp, uint attackerNetId)
        {
            RpcSetHP(hp, attackerNetId);
        }

        [ClientRpc]
        void RpcSetHP(int hp, uint attackerNetId)
        {
            // Null when no client object has that id, so OnHPUpdateOnClient must accept a null
            // attacker.
            Actor tmAttacker = GetActorByNetId(attackerNetId);
            actor.actorProperties.OnHPUpdateOnClient(hp, tmAttacker);
        }
        #endregion

        #region HPDrop
        internal void DropHP(int value)
        {
            if (hasAuthority)
            {
                CmdDropHP(value);

            }
        }

        [Command]
        void CmdDropHP(int value)
        {
            RpcDropHP(value);
        }

        [ClientRpc]
        void RpcDropHP(int value)
        {
            actor.actorProperties.DropHPOnClient(value);
        }

        #endregion

        #region Tools
        /// <summary>
        /// Linear scan that skips destroyed identities; returns the first match's Actor component,
        /// which is null if that object has none.
        /// </summary>
        internal static Actor GetActorByNetId(uint targetNetId)
        {
            foreach (var identity in ClientScene.objects.Values)
            {
                if (identity)
                {
                    if (identity.netId.Value == targetNetId)
                    {
                        Actor result = identity.GetComponent<Actor>();
                        return result;
                    }
                }
            }

            return null;
        }

        internal static Actor FindNetActorById(uint actorNetId)
        {
            Actor target = null;
            // Returns null when no object matches.
            Actor[] targets = FindNetActorsByIds(new uint[] { actorNetId });
            if (targets.Length > 0)
            {
                target = targets[0];
            }

            return target;
        }

        /// <summary>
        /// Results follow ClientScene iteration order, not input order: ids {5,3} with objects
        /// iterated as 3 then 5 give [actor3, actor5]. A null or empty input returns an empty
        /// array. An entry may be null when a matched object lacks an Actor.
        /// </summary>
        internal static Actor[] FindNetActorsByIds(uint[] actortNetIds)
        {
            List<Actor> targets = new List<Actor>();
            if (actortNetIds != null && actortNetIds.Length > 0)
            {
                foreach (var identity in ClientScene.objects.Values)
                {
                    if (identity)
                    {
                        for (int i = 0; i < actortNetIds.Length; i++)
                        {
                            if (identity.netId.Value == actortNetIds[i])
                            {
                                targets.Add(identity.GetComponent<Actor>());
                                // Stops comparing further ids once this identity has matched, so
                                // each object is added at most once.
                                break;
                            }
                        }

                    }
                }
            }

            return targets.ToArray();
        }

        /// <summary>
        /// Collects only objects that carry an Actor component, skipping destroyed identities.
        /// </summary>
        internal static Actor[] FindAllNetActorsInScene()
        {
            List<Actor> targets = new List<Actor>();
            foreach (var identity in ClientScene.objects.Values)
            {
                if (identity)
                {
                    Actor tmA = identity.GetComponent<Actor>();
                    if (tmA)
                    {
                        targets.Add(tmA);
                    }
                }
            }

            return targets.ToArray();
        }
        #endregion
    }
}

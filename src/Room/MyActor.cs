/*
 * Sets up a combat actor and applies HP, attack-buff and round-end changes to it and to an
 * opponent. Awake fetches the required components, derives the actor id from the GameObject name
 * and installs a skill manager; Start uses that id to initialise properties, then parents, places
 * and scales the actor and subscribes to round end. Each change has an entry method that hands it
 * to the network component when connected and otherwise calls the matching OnClient method
 * directly. Round end is broadcast after a one-second delay, and every listening actor runs either
 * its own-round or enemy-round buff hooks.
 */
using SolreTor;
using Res;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Room
{
    /// <summary>
    /// Unity adds both components when this one is added, so the GetComponent calls in Awake can
    /// find them.
    /// </summary>
    [RequireComponent(typeof(MyActorProperties))]
    [RequireComponent(typeof(MyActorNetwork))]
    public class MyActor : Actor
    {
        internal const int pugongSkillIndex = 0;
        internal const int yinchangSkillIndex = 5;
        internal const int shanxianSkillIndex = 6;

        internal MyActorProperties myActorProperties;
        internal MyActorNetwork myMyActorNetwork;

        protected override void Awake()
        {
            base.Awake();
            myActorProperties = GetComponent<MyActorProperties>();
            myMyActorNetwork = GetComponent<MyActorNetwork>();

            // 战斗角色判断
            if (gameObject.name.Contains("Clone"))
            {
                // A cloned name such as "1001(Clone)" yields "1001". A name containing "Clone" has
                // at least five characters, so taking four cannot run past the end.
                actorId = gameObject.name.Substring(0, 4);
            }
            else
            {
                actorId = gameObject.name;
            }
            actorCombat.SetSkillManager(new MySkillManager());
        }

        protected override void Start()
        {
            base.Start();
            actorState.SwitchToStateOnClient(ActorState.StateEnum.Appear);

            string sceneName = SceneManager.GetActiveScene().name;
            // SetParent with false keeps the local values, so position, rotation and scale are set
            // after parenting.
            if (sceneName.Equals("ActorTest") || sceneName.Equals("ActorConfig"))
            {
                trans.SetParent(GameObject.Find("ActorHolder").transform, false);
            }
            else
            {
                trans.SetParent(BattleManager.GetBattleManager._playerControl._actorControlTransform, false);
            }

            // Relies on actorId having been set in Awake.
            myActorProperties.Init(actorId);
            // 战斗中初始化
            if (actorNetwork && BUNetManager.Instance.IsConnected)
            {
                // The local player sits at the origin. The remote one sits 1.2 units ahead, turned
                // 180 degrees, so the two face each other.
                if (actorNetwork.isLocalPlayer)
                {
                    trans.localPosition = new Vector3(0f, 0, 0f);
                    trans.localEulerAngles = new Vector3(0, 0, 0);
                }
                else
                {
                    trans.localPosition = new Vector3(0, 0, 1.2f);
                    trans.localEulerAngles = new Vector3(0f, 180f, 0);
                }
            }
            else 
            {
                trans.localPosition = new Vector3(0f, 0, 0f);
                trans.localEulerAngles = new Vector3(0, 0, 0);
            }
            // Offline actors take the same origin placement as the local player.
            trans.localScale = new Vector3(0.1f, 0.1f, 0.1f);
            // Paired with the removal in OnDestroy, so a destroyed actor stops receiving round-end
            // events.
            EventManager.AddEventListener(EventNames.OnRoundEnd, OnRoundEnd);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            EventManager.RemoveEventListener(EventNames.OnRoundEnd, OnRoundEnd);
        }
        internal void ChangeHPEachOther(int newHPForMe, int newHPForEnemy, uint enemyNetId)
        {
            // Same routing as the other entry methods: the network path when connected, the local
            // OnClient path otherwise.
            if (myMyActorNetwork && BUNetManager.Instance.IsConnected)
            {
                myMyActorNetwork.ChangeHPEachOther(newHPForMe, newHPForEnemy, enemyNetId);
            }
            else 
            {
                ChangeHPEachOtherOnClient(newHPForMe, newHPForEnemy, enemyNetId);
            }
        }
        internal void ChangeHPEachOtherOnClient(int newHPForMe, int newHPForEnemy, uint enemyNetId)
        {
            // A negative value leaves that side's HP unchanged. For example, newHPForMe = -1 with
            // newHPForEnemy = 30 updates only the enemy.
            if (newHPForMe >= 0)
            {
                myActorProperties.OnHPUpdateOnClient(newHPForMe);
            }
            if (newHPForEnemy >= 0)
            {
                // If no actor matches enemyNetId, the enemy update is skipped.
                Actor actor = FindNetActorById(enemyNetId);
                if (actor)
                {
                    (actor as MyActor).myActorProperties.OnHPUpdateOnClient(newHPForEnemy);
                }
            }
        }

        internal void ChangeAtkBuffsEachOther(bool changeMe, string[] newBuffIdsForMe, bool changeEnemy, string[] newBuffIdsForEnemy, uint enemyNetId)
        {
            if (myMyActorNetwork && BUNetManager.Instance.IsConnected)
            {
                myMyActorNetwork.ChangeAtkBuffsEachOther(changeMe, newBuffIdsForMe, changeEnemy, newBuffIdsForEnemy, enemyNetId);
            }
            else
            {
                ChangeAtkBuffsEachOtherOnClient(changeMe, newBuffIdsForMe, changeEnemy, newBuffIdsForEnemy, enemyNetId);
            }
        }
        internal void ChangeAtkBuffsEachOtherOnClient(bool changeMe, string[] newBuffIdsForMe, bool changeEnemy, string[] newBuffIdsForEnemy, uint enemyNetId)
        {
            // A false flag or a null array leaves that side untouched. An empty array with the
            // flag set removes all of that side's Buff_2002 buffs and adds none.
            if (changeMe && newBuffIdsForMe != null)
            {
                ChangeAtkBuff(this, newBuffIdsForMe);
            }

            if (changeEnemy && newBuffIdsForEnemy != null)
            {
                Actor actor = FindNetActorById(enemyNetId);
                if (actor)
                {
                    ChangeAtkBuff(actor as MyActor, newBuffIdsForEnemy);
                }
            }
        }

        /// <summary>
        /// Replaces the whole set of Buff_2002 buffs. Matches are collected first, so the scan of
        /// actor.buffs finishes before RemoveBuff runs.
        /// </summary>
        private void ChangeAtkBuff(MyActor actor, string[] newBuffIds)
        {
            // 先移除
            List<Buff> findBuffs = new List<Buff>();
            for (int i = 0; i < actor.buffs.Count; i++)
            {
                // The type must match exactly, so subclasses of Buff_2002 are not removed.
                if(actor.buffs[i].GetType() == typeof(Buff_2002))
                {
                    findBuffs.Add(actor.buffs[i]);
                }
            }
            for (int i = 0; i < findBuffs.Count; i++)
            {
                actor.RemoveBuff(findBuffs[i]);
            }

            // 再添加
            if (newBuffIds.Length >= 0)
            {
                // The bonus is read once from the "2002" table row and shared by every buff added.
                int addAtk = ResManager.Instance.GetSkillPropertiesFromTable("2002").value1;
                for (int i = 0; i < newBuffIds.Length ; i++)
                {
                    // Ids other than "2002" are ignored, and repeats stack: ["2002","2002"] adds
                    // two buffs.
                    if (newBuffIds[i].Equals("2002"))
                    {
                        actor.AddBuff(new Buff_2002(addAtk));
                    }
                }
            }

            // Sent after both removal and addition, so listeners see only the final set.
            actor.myActorProperties.SendPropertiesEvent();
        }

        #region Round

        void OnRoundEnd(params object[] parameters)
        {
            // The first event argument must be a boxed int team.
            int team = (int)parameters[0];
            if (this.Team == team)
            {
                // 自己方的buff回合结束触发（debuff和buff）
                for (int i = 0; i < buffs.Count; i++)
                {
                    // Only the hook matching this actor's side runs for each buff.
                    buffs[i].OnMyRoundEndUsed();
                }
            }
            else
            {
                // 敌方回合结束触发
                for (int i = 0; i < buffs.Count; i++)
                {
                    buffs[i].OnEnemyRoundEndUsed();
                }
            }
        }

        internal void MyRoundEnd()
        {
            if (myMyActorNetwork && BUNetManager.Instance.IsConnected)
            {
                // Passes this actor's own Team as the team whose round is ending.
                myMyActorNetwork.MyRoundEnd(Team);
            }
            else
            {
                MyRoundEndOnClient(Team);
            }
        }

        internal void MyRoundEndOnClient(int team)
        {
            StartCoroutine(SendRoundEndEvent(team));
        }

        /// <summary>
        /// After one second, the event reaches every subscribed actor, including this one.
        /// </summary>
        IEnumerator SendRoundEndEvent(int team)
        {
            yield return new WaitForSeconds(1f);
            EventManager.SendEvent(EventNames.OnRoundEnd, team);
        }

        #endregion
    }
}

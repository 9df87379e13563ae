/*
 * A Skill_ChtFlaAtkBack variant whose yinchang effect is a Bullet_TwoWay built on a prefab loaded
 * from Resources, and whose normal attacks fire Bullet_Simple. When the bullet finishes and the
 * target's Atk exceeds the actor's, the authority side collects the Buff_2002 entries of both
 * sides and passes them to ChangeAtkBuffsEachOther in one call. The yinchang flag is then set.
 */
using UnityEngine;
using System.Collections.Generic;
using SolreTor;

namespace Room
{
    public class Skill_2014 : Room.Skill_ChtFlaAtkBack
    {
        public Skill_2014()
        {
            if (Res.ResManager.Instance.hasInit)
            {
                properties = Res.ResManager.Instance.GetSkillPropertiesFromTable("2014");
            }

            yinchangEffectPrefab = Resources.Load<GameObject>("Effects/BuffAndSkill/900010");
        }

        protected override void OnClientSpawnedYinChangEffect(GameObject go, Vector3 shootDirection, Actor enemy, float flySpeed, HurtData hurtData)
        {
            hasYinChangDoSomethingFinish = false;

            Bullet_TwoWay bullet = go.AddComponent<Bullet_TwoWay>();
            bullet.OnFinish = OnTwoWayFinish;
            bullet.SetInfo(actor, shootDirection, enemy, null, null, flySpeed, MyActorProperties.atkRange, hurtData);
        }

        protected override void OnClientSpawnedPuGongEffect(GameObject go, Vector3 shootDirection, Actor enemy, float flySpeed, HurtData hurtData)
        {
            if (go)
            {
                Bullet bullet2 = go.AddComponent<Bullet_Simple>();
                bullet2.SetInfo(actor, shootDirection, enemy, config.effects[2], null, flySpeed, MyActorProperties.atkRange, hurtData);
            }
        }

        void OnTwoWayFinish()
        {
            // Authority side only, and only with a target. With equal or lower target Atk no lists
            // are built.
            if (actor.HasAuthority && target)
            {
                float targetAtk = target.actorProperties.Atk;
                if (targetAtk > actor.actorProperties.Atk)
                {
                    List<string> oths1 = new List<string>();
                    // oths1 holds the actor's own Buff_2002 entries. It goes into the fourth
                    // argument of ChangeAtkBuffsEachOther.
                    for (int i = 0; i < actor.buffs.Count; i++)
                    {
                        if (actor.buffs[i].GetType() == typeof(Buff_2002))
                        {
                            oths1.Add("2002");
                        }
                    }


                      List<string> oths2 = new List<string>();
                    // oths2 holds the target's Buff_2002 entries. It goes into the second
                    // argument, so the two lists trade places relative to their build order.
                    for (int i = 0; i < target.buffs.Count; i++)
                    {
                        if (target.buffs[i].GetType() == typeof(Buff_2002))
                        {
                            oths2.Add("2002");
                        }
                    }

                    (actor as MyActor).ChangeAtkBuffsEachOther(true, oths2.ToArray(), true, oths1.ToArray(), target.actorNetwork.netId.Value);
                }
            }

            // Set on every finish, whether or not the Atk check passed.
            hasYinChangDoSomethingFinish = true;
        }
    }
}

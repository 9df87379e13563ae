/*
 * A Skill_ChtFlaAtkBack variant whose yinchang effect is a Bullet_FlyBack built on a prefab loaded
 * from Resources, and whose normal attacks fire Bullet_Simple. On a hit, the authority side checks
 * whether the target's Atk exceeds the actor's. If it does, it lists the target's Buff_2002
 * instances as "2002" ids and passes them to ChangeAtkBuffsEachOther for the target side only. The
 * yinchang flag is set only when the bullet has returned.
 */
using UnityEngine;
using System.Collections.Generic;
using SolreTor;

namespace Room
{
    public class Skill_2012 : Room.Skill_ChtFlaAtkBack
    {
        public Skill_2012()
        {
            if (Res.ResManager.Instance.hasInit)
            {
                properties = Res.ResManager.Instance.GetSkillPropertiesFromTable("2012");
            }

            yinchangEffectPrefab = Resources.Load<GameObject>("Effects/BuffAndSkill/900008");
        }

        protected override void OnClientSpawnedYinChangEffect(GameObject go, Vector3 shootDirection, Actor enemy, float flySpeed, HurtData hurtData)
        {
            hasYinChangDoSomethingFinish = false;

            Bullet_FlyBack bullet = go.AddComponent<Bullet_FlyBack>();
            bullet.OnBulletHit = OnBulletHit;
            Debug.Log(">>>>>>>>>>>>>>>>>Skill_2002");
            bullet.OnBulletBacked = OnBulletBacked;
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

        void OnBulletHit()
        {
            // Authority side only, and only with a target. With equal or lower target Atk nothing
            // changes.
            if(actor.HasAuthority && target)
            {
                int targetAtk = target.actorProperties.Atk;
                //减益多少，则增益多少
                if (targetAtk > actor.actorProperties.Atk)
                {
                    List<string> oths = new List<string>();
                    // Adds one "2002" per Buff_2002 instance, so two such buffs give
                    // ["2002","2002"]. The exact GetType comparison ignores other buff types and
                    // also subclasses of Buff_2002.
                    for(int i = 0; i < target.buffs.Count; i++)
                    {
                        if(target.buffs[i].GetType() == typeof(Buff_2002))
                        {
                            oths.Add("2002");
                        }
                    }

                    (actor as MyActor).ChangeAtkBuffsEachOther(true,oths.ToArray(), false, null, target.actorNetwork.netId.Value);
                }
            }
        }

        /// <summary>
        /// Completion comes from the return callback, separately from OnBulletHit.
        /// </summary>
        void OnBulletBacked()
        {
            hasYinChangDoSomethingFinish = true;
        }
    }
}

/*
 * A Skill_ChtFlaAtkBack variant whose yinchang effect is a Bullet_Simple built on a prefab loaded
 * from Resources, and whose normal attacks also fire Bullet_Simple. On a hit, if the target's Atk
 * exceeds the actor's, the authority side lists the actor's own Buff_2002 instances and passes
 * them to ChangeAtkBuffsEachOther for the actor side only. The yinchang flag is set in the same
 * callback.
 */
using UnityEngine;
using System.Collections.Generic;
using SolreTor;

namespace Room
{
    public class Skill_2013 : Room.Skill_ChtFlaAtkBack
    {
        public Skill_2013()
        {
            if (Res.ResManager.Instance.hasInit)
            {
                properties = Res.ResManager.Instance.GetSkillPropertiesFromTable("2013");
            }

            yinchangEffectPrefab = Resources.Load<GameObject>("Effects/BuffAndSkill/900009");
        }

        protected override void OnClientSpawnedYinChangEffect(GameObject go, Vector3 shootDirection, Actor enemy, float flySpeed, HurtData hurtData)
        {
            hasYinChangDoSomethingFinish = false;

            Bullet_Simple bullet = go.AddComponent<Bullet_Simple>();
            bullet.OnBulletHit = OnBulletHit;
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
            // is sent.
            if (actor.HasAuthority && target)
            {
                float targetAtk = target.actorProperties.Atk;
                if (targetAtk > actor.actorProperties.Atk)
                {
                    List<string> oths = new List<string>();
                    // Scans the actor's own buffs, not the target's, and adds one "2002" per exact
                    // Buff_2002 instance.
                    for (int i = 0; i < actor.buffs.Count; i++)
                    {
                        if (actor.buffs[i].GetType() == typeof(Buff_2002))
                        {
                            oths.Add("2002");
                        }
                    }

                    (actor as MyActor).ChangeAtkBuffsEachOther(false,null, true, oths.ToArray(), target.actorNetwork.netId.Value);
                }
            }

            // Set on every hit, whether or not the Atk check passed.
            hasYinChangDoSomethingFinish = true;
        }
    }
}

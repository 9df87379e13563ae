/*
 * A Skill_ChtFlaAtkBack variant whose yinchang effect is a Bullet_TwoWay built on a prefab loaded
 * from Resources, and whose normal attacks fire Bullet_Simple. When the two-way bullet reports
 * OnFinish, the authority side passes both HP values to ChangeHPEachOther if the target's is
 * higher, and then the yinchang flag is set.
 */
using UnityEngine;
using SolreTor;

namespace Room
{
    public class Skill_2011 : Room.Skill_ChtFlaAtkBack
    {
        public Skill_2011()
        {
            if (Res.ResManager.Instance.hasInit)
            {
                properties = Res.ResManager.Instance.GetSkillPropertiesFromTable("2011");
            }

            yinchangEffectPrefab = Resources.Load<GameObject>("Effects/BuffAndSkill/900007");
        }

        protected override void OnClientSpawnedYinChangEffect(GameObject go, Vector3 shootDirection, Actor enemy, float flySpeed, HurtData hurtData)
        {
            hasYinChangDoSomethingFinish = false;

            Bullet_TwoWay bullet = go.AddComponent<Bullet_TwoWay>();
            // The HP logic runs on the bullet's OnFinish callback, not on a hit callback.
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
            if (actor.HasAuthority && target)
            {
                int targetHP = target.actorProperties.HP;
                // This HP is read through config.actor, while the other calls in the method use
                // actor.
                int myHP = config.actor.actorProperties.HP;
                // Example: target 30 and self 10 gives ChangeHPEachOther(30, 10, targetId). Target
                // 10 and self 30 gives no call.
                if (targetHP > myHP)
                {
                    (actor as MyActor).ChangeHPEachOther(targetHP, myHP, target.actorNetwork.netId.Value);
                }
            }

            hasYinChangDoSomethingFinish = true;
        }
    }
}

/*
 * A Skill_ChtFlaAtkBack variant whose yinchang effect is a Bullet_FlyBack built on a prefab loaded
 * from Resources, and whose normal attacks fire Bullet_Simple. When the returning bullet hits, the
 * authority side compares HP and may call ChangeHPEachOther. The yinchang flag is set again only
 * once the bullet has come back.
 */
using UnityEngine;
using SolreTor;

namespace Room
{
    public class Skill_2009 : Room.Skill_ChtFlaAtkBack
    {
        public Skill_2009()
        {
            if (Res.ResManager.Instance.hasInit)
            {
                properties = Res.ResManager.Instance.GetSkillPropertiesFromTable("2009");
            }

            yinchangEffectPrefab = Resources.Load<GameObject>("Effects/BuffAndSkill/900005");
        }

        protected override void OnClientSpawnedYinChangEffect(GameObject go, Vector3 shootDirection, Actor enemy, float flySpeed, HurtData hurtData)
        {
            // Stays false from this spawn until OnBulletBacked sets it, so the hit alone does not
            // complete the yinchang step.
            hasYinChangDoSomethingFinish = false;

            Bullet_FlyBack bullet = go.AddComponent<Bullet_FlyBack>();
            bullet.OnBulletHit = OnBulletHit;
            bullet.OnBulletBacked = OnBulletBacked;
            bullet.SetInfo(actor, shootDirection, enemy, null, null, flySpeed, MyActorProperties.atkRange, hurtData);
        }

        protected override void OnClientSpawnedPuGongEffect(GameObject go, Vector3 shootDirection, Actor enemy, float flySpeed, HurtData hurtData)
        {
            if (go)
            {
                Bullet bullet2 = go.AddComponent<Bullet_Simple>();
                // Normal-attack bullets receive effects[2] of the current config and get no hit
                // callback.
                bullet2.SetInfo(actor, shootDirection, enemy, config.effects[2], null, flySpeed, MyActorProperties.atkRange, hurtData);
            }
        }

        void OnBulletHit()
        {
            // HP changes only on the authority side, only with a target, and only when the
            // target's HP is above the actor's. It passes the target's HP, -1 and the target's net
            // id.
            if(actor.HasAuthority && target)
            {
                int targetHP = target.actorProperties.HP;

                if (targetHP > actor.actorProperties.HP)
                {
                   (actor as MyActor).ChangeHPEachOther(targetHP, -1, target.actorNetwork.netId.Value);
                }
            }
        }

        void OnBulletBacked()
        {
            hasYinChangDoSomethingFinish = true;
        }
    }
}

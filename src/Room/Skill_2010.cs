/*
 * A Skill_ChtFlaAtkBack variant whose yinchang effect is a Bullet_Simple built on a prefab loaded
 * from Resources, and whose normal attacks also fire Bullet_Simple. On a hit, the authority side
 * calls ChangeHPEachOther with -1, the actor's HP and the target's net id, but only if the target
 * has more HP. The yinchang flag is set again in the same callback.
 */
using UnityEngine;
using SolreTor;

namespace Room
{
    public class Skill_2010 : Room.Skill_ChtFlaAtkBack
    {
        public Skill_2010()
        {
            if (Res.ResManager.Instance.hasInit)
            {
                properties = Res.ResManager.Instance.GetSkillPropertiesFromTable("2010");
            }

            yinchangEffectPrefab = Resources.Load<GameObject>("Effects/BuffAndSkill/900006");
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
            if (actor.HasAuthority && target)
            {
                float targetHP = target.actorProperties.HP;
                // Example: target 50 HP and actor 20 HP gives ChangeHPEachOther(-1, 20, targetId).
                // At equal HP no call is made.
                if (targetHP > actor.actorProperties.HP)
                {
                  (actor as MyActor).ChangeHPEachOther(-1 , actor.actorProperties.HP, target.actorNetwork.netId.Value);
                }
            }

            // Set after the HP check on every hit, including non-authority sides and hits where no
            // change was made.
            hasYinChangDoSomethingFinish = true;
        }
    }
}

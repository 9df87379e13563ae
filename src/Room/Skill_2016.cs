/*
 * A Skill_ChtFlaAtkBack variant that keeps the base yinchang spawn with a prefab loaded from
 * Resources. Right after that spawn it sends a GetOneCardBack event with this side's authority
 * flag. Normal attacks fire Bullet_Simple with effects[2].
 */
using UnityEngine;
using SolreTor;

namespace Room
{
    public class Skill_2016 : Room.Skill_ChtFlaAtkBack
    {
        public Skill_2016()
        {
            if (Res.ResManager.Instance.hasInit)
            {
                properties = Res.ResManager.Instance.GetSkillPropertiesFromTable("2016");
            }

            yinchangEffectPrefab = Resources.Load<GameObject>("Effects/BuffAndSkill/900012");
        }

        protected override void ClientSpawnYinChangEffect(int effectIndex, Vector3 shootDirection, uint[] targetNetIds, HurtData hurtData)
        {
            // The base spawn runs first, so the event is sent after the yinchang effect has been
            // created on this client.
            base.ClientSpawnYinChangEffect(effectIndex, shootDirection, targetNetIds, hurtData);
            EventManager.SendEvent(EventNames.GetOneCardBack, actor.HasAuthority);
        }

        protected override void OnClientSpawnedPuGongEffect(GameObject go, Vector3 shootDirection, Actor enemy, float flySpeed, HurtData hurtData)
        {
            if (go)
            {
                Bullet bullet2 = go.AddComponent<Bullet_Simple>();
                bullet2.SetInfo(actor, shootDirection, enemy, config.effects[2], null, flySpeed, MyActorProperties.atkRange, hurtData);
            }
        }
    }
}

/*
 * A Skill_ChtFlaAtkBack variant whose yinchang effect is a Bullet_Simple built on a prefab loaded
 * from Resources, and whose normal attacks also fire Bullet_Simple. When the yinchang bullet hits,
 * the yinchang flag is set and a ThrowEnemyCard event is sent with this side's authority flag.
 */
using UnityEngine;
using SolreTor;

namespace Room
{
    public class Skill_2015 : Room.Skill_ChtFlaAtkBack
    {
        public Skill_2015()
        {
            if (Res.ResManager.Instance.hasInit)
            {
                properties = Res.ResManager.Instance.GetSkillPropertiesFromTable("2015");
            }

            yinchangEffectPrefab = Resources.Load<GameObject>("Effects/BuffAndSkill/900011");
        }

        protected override void OnClientSpawnedYinChangEffect(GameObject go, Vector3 shootDirection, Actor enemy, float flySpeed, HurtData hurtData)
        {
            hasYinChangDoSomethingFinish = false;

            Bullet_Simple bullet = go.AddComponent<Bullet_Simple>();
            bullet.OnBulletHit = ThrowEnemyCard;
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

        void ThrowEnemyCard()
        {
            // Set before the event is sent, so any listener runs with the yinchang step already
            // marked finished. This happens on every side, not only on the authority side.
            hasYinChangDoSomethingFinish = true;
            EventManager.SendEvent(EventNames.ThrowEnemyCard, actor.HasAuthority);
        }
    }
}

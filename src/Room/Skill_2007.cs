/*
 * A Skill_ChtFlaAtkBack variant that loads table row "2007" and, when the yinchang effect spawns
 * on a client, adds a Buff_2007 built from properties.value1.
 */
using UnityEngine;
using SolreTor;

namespace Room
{
    public class Skill_2007 : Skill_ChtFlaAtkBack
    {
        public Skill_2007()
        {
            if (Res.ResManager.Instance.hasInit)
            {
                properties = Res.ResManager.Instance.GetSkillPropertiesFromTable("2007");
            }
        }

        protected override void ClientSpawnYinChangEffect(int effectIndex, Vector3 shootDirection, uint[] targetNetIds, HurtData hurtData)
        {
            actor.AddBuff(new Buff_2007(this.properties.value1));
        }
    }
}

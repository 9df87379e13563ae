/*
 * A Skill_ChtFlaAtkBack variant that loads table row "2006" and, when the yinchang effect spawns
 * on a client, adds a Buff_2006 built from properties.value1.
 */
using UnityEngine;
using SolreTor;

namespace Room
{
    public class Skill_2006 : Skill_ChtFlaAtkBack
    {
        public Skill_2006()
        {
            if (Res.ResManager.Instance.hasInit)
            {
                properties = Res.ResManager.Instance.GetSkillPropertiesFromTable("2006");
            }
        }

        protected override void ClientSpawnYinChangEffect(int effectIndex, Vector3 shootDirection, uint[] targetNetIds, HurtData hurtData)
        {
            actor.AddBuff(new Buff_2006(this.properties.value1));
        }
    }
}

/*
 * Actor stats for the room. Init loads them from the resource table and assigns the team by host
 * status. Client callbacks reset HP to hpMax or apply HP updates, mirror the value onto an
 * optional TextMesh, and broadcast OnActorPropertiesUpdate. The buffs call the same broadcast when
 * they start and finish.
 */
using UnityEngine;
using SolreTor;

namespace Room
{
    public class MyActorProperties : ActorProperties
    {
        public static float atkRange = 8f;

        public TextMesh text;

        internal void Init(string actorId)
        {
            // If the resource manager is not ready, Init leaves the properties untouched and skips
            // InitProperties.
            if (Res.ResManager.Instance.hasInit)
            {
                properties = Res.ResManager.Instance.GetActorPropertiesFromTable(actorId);
                // The host's actor gets team 0 and any other client's actor gets team 1.
                properties.team = BUNetManager.Instance.IsHost ? 0 : 1;
                InitProperties(properties);
            }
        }

        internal override void OnPropertiesInitOnClient()
        {
            base.OnPropertiesInitOnClient();
            // Every client starts from full health, taking HP directly from hpMax.
            HP = properties.hpMax;
            // text is optional, and without it only the event carries HP.
            if (text)
                text.text = HP.ToString();
            SendPropertiesEvent();
        }

        internal override void OnHPUpdateOnClient(int hp, Actor attacker)
        {
            base.OnHPUpdateOnClient(hp, attacker);
            if (text)
                text.text = hp.ToString();
            SendPropertiesEvent();
        }

        internal void SendPropertiesEvent()
        {
            // Listeners receive the authority flag followed by hpMax, HP, Atk, Def and Rec in this
            // order.
            EventManager.SendEvent(EventNames.OnActorPropertiesUpdate, actor.HasAuthority, properties.hpMax, HP, Atk, Def, Rec);
        }
    }
}

/*
 * Healing buff that lasts until its owner's round ends. Starting it only announces the buff. The
 * heal itself, with its effect and floating number, happens once in OnFinish, and is cancelled to
 * zero while the actor carries DeBuff_2020.
 */
using SolreTor;
using UnityEngine;

namespace Room
{
    public class Buff_2017 : Buff
    {
        public Buff_2017(int addHP) : base(Type.Buff, WayOfLife.MyRoundEnd)
        {
            values = new Value[] { new Value(ValueType.Rec, addHP) };
        }

        protected override void OnStart()
        {
            (actor.actorProperties as MyActorProperties).SendPropertiesEvent();
            // The label shows the full stored amount even if DeBuff_2020 will zero the heal when
            // the buff finishes.
            EventManager.SendEvent(EventNames.AddOrRemoveBuff, actor.HasAuthority, 3, true, "2017", "+" + values[0].value);
        }

        protected override void OnUpdate()
        {
        }

        protected override void OnFinish()
        {
            // The heal amount is decided at finish time, so a DeBuff_2020 that arrives during the
            // buff's life cancels it. For example, 50 heals 50 without the debuff and 0 with it.
            int value = values[0].value;
            if (actor.HasBuff(typeof(DeBuff_2020)))
                value = 0;

            actor.actorProperties.AddHP(value);
            GameObject addHpEffect = Instantiate(Resources.Load("Effects/BuffAndSkill/900013")) as GameObject;
            // The effect is scheduled for destruction after 2 seconds, so it cleans itself up.
            Destroy(addHpEffect, 2);
            addHpEffect.transform.SetParent(actor.transform, false);
            ParticleSystem particleSystem = addHpEffect.GetComponent<ParticleSystem>();
            if (particleSystem)
                particleSystem.Play();
            // The floating number is offset from HurtPos by a random amount of up to 0.5 on x and
            // z and 0 to 1 upward, so repeated heals don't stack exactly.
            AddHP.Add(actor.HurtPos + new Vector3(Random.Range(-0.5f, 0.5f), Random.Range(0f, 1f), Random.Range(-0.5f, 0.5f)), actor.trans.up, value);

            (actor.actorProperties as MyActorProperties).SendPropertiesEvent();
            EventManager.SendEvent(EventNames.AddOrRemoveBuff, actor.HasAuthority, 3, false, "2017", string.Empty);
        }
    }
}

/*
 * Permanent healing buff that heals at the end of each of its owner's rounds. OnStart subscribes
 * OnMyRoundEnd to the OnRoundEnd event, and OnFinish unsubscribes it. Each matching round end adds
 * HP, plays a short effect and spawns a floating number. While the actor has DeBuff_2020, each
 * heal becomes zero.
 */
using UnityEngine;
using SolreTor;

namespace Room
{
    public class Buff_2018 : SolreTor.Buff
    {
        public Buff_2018(int addHP) : base(Type.Buff, WayOfLife.Forever)
        {
            values = new Value[] { new Value(ValueType.Rec, addHP) };
        }

        protected override void OnStart()
        {
            // This zeroed value only affects the label. The actual heal is recomputed at every
            // round end.
            int value = values[0].value;
            if (actor.HasBuff(typeof(DeBuff_2020)))
                value = 0;

            (actor.actorProperties as MyActorProperties).SendPropertiesEvent();
            EventManager.SendEvent(EventNames.AddOrRemoveBuff, actor.HasAuthority, 3, true, "2018", "+" + value);

            // This subscription outlives the start call. It must be paired with the removal in
            // OnFinish, or the handler keeps healing after the buff ends.
            EventManager.AddEventListener(EventNames.OnRoundEnd, OnMyRoundEnd);
        }

        void OnMyRoundEnd(params object[] parameters)
        {
            // The event's first parameter is the team whose round ended, and it must be an int or
            // the cast throws.
            int team = (int)parameters[0];
            // Round ends of the other team are ignored, so the heal happens once per own round.
            if(actor.Team == team)
            {
                int value = values[0].value;
                if (actor.HasBuff(typeof(DeBuff_2020)))
                    value = 0;

                actor.actorProperties.AddHP(value);
                GameObject addHpEffect = Instantiate(Resources.Load("Effects/BuffAndSkill/900014")) as GameObject;
                // The effect removes itself after 2 seconds.
                Destroy(addHpEffect, 2);
                addHpEffect.transform.SetParent(actor.trans, false);
                ParticleSystem particleSystem = addHpEffect.GetComponent<ParticleSystem>();
                if (particleSystem)
                    particleSystem.Play();
                AddHP.Add(actor.HurtPos + new Vector3(Random.Range(-0.5f, 0.5f), Random.Range(0f, 1f), Random.Range(-0.5f, 0.5f)), actor.trans.up, value);
            }
        }

        protected override void OnUpdate()
        {
        }

        protected override void OnFinish()
        {
            // Unsubscribing before the removal event stops any later round end from healing this
            // actor.
            EventManager.RemoveEventListener(EventNames.OnRoundEnd, OnMyRoundEnd);

            (actor.actorProperties as MyActorProperties).SendPropertiesEvent();
            EventManager.SendEvent(EventNames.AddOrRemoveBuff, actor.HasAuthority, 3, false, "2018", string.Empty);
        }
    }
}

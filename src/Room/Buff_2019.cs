/*
 * Defines a heal buff and a debuff that cancels it. Buff_2019 stores a heal amount and sends an
 * AddOrRemoveBuff event when it starts, but adds the HP only in OnFinish, with a particle and a
 * floating number. If the actor has DeBuff_2020 at either moment, the amount used is 0.
 * DeBuff_2020 only keeps a particle effect on the actor and removes it when it finishes.
 */
using UnityEngine;
using SolreTor;

namespace Room
{
    /// <summary>
    /// 回复血量buff
    /// </summary>
    public class Buff_2019 : Buff
    {
        public Buff_2019(int addHP) : base(Type.Buff, WayOfLife.MyRoundEnd, 0f)
        {
            // The single Rec value holds the heal amount, which OnStart and OnFinish read back as
            // values[0].
            values = new Value[]
            {
                new Value(ValueType.Rec,addHP),
            };
        }

        protected override void OnStart()
        {
            int value = values[0].value;
            //如果有2020致命命令，则移除回复技能的回复效果
            if (actor.HasBuff(typeof(DeBuff_2020)))
            {
                // Only the announced amount changes here, so the event shows "+0"; no HP is added
                // at start.
                value = 0;
            }
            (actor.actorProperties as MyActorProperties).SendPropertiesEvent();
            // Sends true with "+value", for example "+30" for a 30-point heal. OnFinish sends the
            // same event with false and an empty string.
            EventManager.SendEvent(EventNames.AddOrRemoveBuff, actor.HasAuthority, 3, true, "2019", "+" + value);
        }

        protected override void OnUpdate()
        {

        }

        protected override void OnFinish()
        {
            int addHp = values[0].value;
            // Checked again at finish, so a DeBuff_2020 added after this buff started still
            // cancels the heal.
            if (actor.HasBuff(typeof(DeBuff_2020)))
            {
                addHp = 0;
            }
            actor.actorProperties.AddHP(addHp);
            GameObject obj = Instantiate(Resources.Load("Effects/BuffAndSkill/900015")) as GameObject;
            Destroy(obj, 2f);
            // Passing false for worldPositionStays places the effect by its own local offsets
            // relative to the actor. The 2 s Destroy above removes it even while it is parented.
            obj.transform.SetParent(actor.transform, false);
            ParticleSystem particle = obj.GetComponent<ParticleSystem>();
            if (particle)
            {
                particle.Play();
            }
            // The floating number is offset randomly by up to 0.5 units sideways and 0 to 1 unit
            // up from HurtPos, so heals shown close together do not print on the same spot.
            AddHP.Add(actor.HurtPos + new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), UnityEngine.Random.Range(0, 1f), UnityEngine.Random.Range(-0.5f, 0.5f)), actor.trans.up, addHp);
            (actor.actorProperties as MyActorProperties).SendPropertiesEvent();
            EventManager.SendEvent(EventNames.AddOrRemoveBuff, actor.HasAuthority, 3, false, "2019", string.Empty);
        }
    }
    /// <summary>
    /// 致命命令Buff
    /// </summary>
    public class DeBuff_2020 : Buff
    {
        private GameObject effect;

        public DeBuff_2020() : base(Type.DeBuff, WayOfLife.MyRoundEnd, 0f) { }

        protected override void OnStart()
        {
            // Kept in a field with no timed Destroy, so it stays on the actor until OnFinish
            // removes it.
            effect = Instantiate(Resources.Load("Effects/BuffAndSkill/900016")) as GameObject;
            effect.transform.SetParent(actor.transform, false);
            ParticleSystem particle = effect.GetComponent<ParticleSystem>();
            if (particle)
            {
                particle.Play();
            }
        }

        protected override void OnUpdate()
        {

        }

        protected override void OnFinish()
        {
            if (effect)
            {
                Destroy(effect);
            }
        }
    }
}

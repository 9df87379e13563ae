/*
 * Buff that lasts until its owner's round ends and plays a particle and sounds taken from a skill
 * Effect. The particle is attached to the actor at start, stopped by a countdown in OnUpdate, and
 * destroyed in OnFinish. A stat broadcast and an AddOrRemoveBuff event with id 2004 and text "x2"
 * mark both its start and its end.
 */
using UnityEngine;

namespace Room
{
    public class Buff_2004 : SolreTor.Buff
    {
        SolreTor.ActorCombat.Effect effectEffect;
        GameObject effect;
        ParticleSystem particleSystem;
        float timer;

        public Buff_2004(SolreTor.ActorCombat.Effect effectEffect) : base(Type.Buff, WayOfLife.MyRoundEnd)
        {
            this.effectEffect = effectEffect;
        }

        protected override void OnStart()
        {
            if (effectEffect.particle)
            {
                // SetParent below uses worldPositionStays false, so this world position becomes
                // the effect's local offset from the actor. Without a createPoint, the effect sits
                // at the actor's origin.
                Vector3 pos = effectEffect.createPoint ? effectEffect.createPoint.position : Vector3.zero;
                effect = Instantiate(effectEffect.particle, pos, Quaternion.identity) as GameObject;
                effect.transform.SetParent(actor.transform, false);
                particleSystem = effect.GetComponent<ParticleSystem>();
                if (particleSystem)
                    particleSystem.Play();
            }
            else
                Debug.LogError("角色" + actor.actorId + "技能2004(无双连击)第4个特效(Buff)Particle不能为空");
            // Sounds still play when the particle is missing, because only the particle step
            // depends on the check above.
            for (int i = 0; i < effectEffect.sounds.Count; i++)
                SoundPlayer.Play(effectEffect.sounds[i]);
            // The timer counts down by Time.deltaTime. With lifeTime 3 it starts at 2, and
            // emission stops after 2 seconds. A lifeTime of 1 or less means emission never stops
            // here, and the particle plays until OnFinish destroys it.
            timer = lifeTime - 1;

            (actor.actorProperties as MyActorProperties).SendPropertiesEvent();
            EventManager.SendEvent(EventNames.AddOrRemoveBuff, actor.HasAuthority, 1, true, "2004", "x2");
        }

        protected override void OnUpdate()
        {
            if (particleSystem && timer > 0)
            {
                timer -= Time.deltaTime;
                if (timer <= 0)
                    particleSystem.Stop();
            }
        }

        protected override void OnFinish()
        {
            // The effect is null when no particle was configured, and this check skips the destroy
            // in that case.
            if (effect)
                Destroy(effect);

            (actor.actorProperties as MyActorProperties).SendPropertiesEvent();
            EventManager.SendEvent(EventNames.AddOrRemoveBuff, actor.HasAuthority, 1, false, "2004", "x2");
        }
    }
}

using UnityEngine;

namespace SolreTor
{
    /// <summary>
    /// Added to a spawned effect; flies by OnFlyUpdate each frame while enabled. It carries no collider: the enemy's
    /// collider reports OnTriggerEnter when the bullet reaches it.
    /// </summary>
    public abstract class Bullet : MonoBehaviour
    {
        public struct Config
        {
            public Actor shooter;
            public Actor target;
            public Vector3 shootDirection;
            public Vector3 spawnPos;
            public float flySpeed;
            public float atkRange;
        }

        protected Config config;
        protected Transform trans;

        ActorCombat.Effect hitEffect;
        ActorCombat.Effect endEffect;
        HurtData hurtData;

        void Update()
        {
            OnFlyUpdate(config);
        }

        internal virtual void SetInfo(Actor shooter, Vector3 shootDirection, Actor target, ActorCombat.Effect hitEffect, ActorCombat.Effect endEffect, float flySpeed, float atkRange, HurtData hurtData)
        {
            trans = transform;
            config.shooter = shooter;
            config.shootDirection = shootDirection;
            config.target = target;
            config.flySpeed = flySpeed;
            config.atkRange = atkRange;
            config.spawnPos = trans.position;
            this.hitEffect = hitEffect;
            this.endEffect = endEffect;
            this.hurtData = hurtData;
        }

        protected abstract void OnFlyUpdate(Config config);

        protected abstract void OnTriggerEnter(Collider other);

        /// <summary>
        /// The hit effect at the target (or where the bullet is without one), and the hurt data dealt to the target.
        /// </summary>
        protected void CreateHitEffectOnClient()
        {
            SpawnEffect(hitEffect, config.target ? config.target.HurtPos : trans.position);
            if (config.target)
            {
                config.target.HurtOnClient(config.shooter, hurtData);
            }
        }

        protected void CreateEndEffectOnClient()
        {
            SpawnEffect(endEffect, trans.position);
        }

        // Spawned effects live 2 s, as the skills' own hit effects do.
        void SpawnEffect(ActorCombat.Effect effect, Vector3 pos)
        {
            if (effect != null && effect.particle)
            {
                Destroy(Instantiate(effect.particle, pos, Quaternion.identity), 2f);
            }
        }
    }
}

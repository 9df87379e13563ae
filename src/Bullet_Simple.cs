/*
 * Moves a plain projectile. With no target, it goes straight along shootDirection and ends at
 * atkRange from its spawn point. With a target, it homes on the target's HurtPos until it collides
 * with an actor of another team. Both endings disable updates, play the hit effect, raise
 * OnBulletHit and destroy the object 0.2 s later.
 */
using UnityEngine;
using SolreTor;
using System;

/// <summary>
/// 普通飞行特效
/// </summary>
public class Bullet_Simple : Bullet
{
    public Action OnBulletHit;
    

    protected override void OnFlyUpdate(SolreTor.Bullet.Config config)
    {
        if (config.target == null)
        {
            trans.position += config.shootDirection * config.flySpeed * Time.deltaTime;
            float dis = Vector3.Distance(config.spawnPos, trans.position);
            if (dis >= config.atkRange)
            {
                enabled = false;
                CreateHitEffectOnClient();
                if (OnBulletHit != null)
                {
                    OnBulletHit();
                }
                Destroy(gameObject, 0.2f);
            }
        }
        else
        {
            // Homing alone never finishes the flight; arrival is detected only by OnTriggerEnter
            // below.
            trans.position = Vector3.MoveTowards(trans.position, config.target.HurtPos, config.flySpeed * Time.deltaTime);
        }
    }

    protected override void OnTriggerEnter(Collider other)
    {
        Actor actor = other.GetComponent<Actor>();
        // Colliders without an Actor and actors on the shooter's own team are ignored, so the
        // bullet passes through them.
        if (actor && actor.actorProperties.Team != config.shooter.actorProperties.Team)
        {
            CreateHitEffectOnClient();
            enabled = false;
            Destroy(gameObject, 0.2f);
            if (OnBulletHit != null)
            {
                OnBulletHit();
            }
        }
    }
}

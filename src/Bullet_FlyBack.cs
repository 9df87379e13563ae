/*
 * Flies a bullet out and then back to its shooter. With no target, it travels along shootDirection
 * until it is atkRange from its spawn point. With a target, it homes on the target's HurtPos until
 * it touches an actor of another team, which plays the hit effect and raises OnBulletHit once.
 * Either way isBack then turns true, and the bullet homes on the shooter's HurtPos. Within 0.5
 * units it stops, destroys itself and raises OnBulletBacked.
 */
using System;
using UnityEngine;
using SolreTor;

public class Bullet_FlyBack : Bullet
{
    public Action OnBulletHit;
    public Action OnBulletBacked;
    private bool isBack;//是否已经反向
    protected override void OnFlyUpdate(SolreTor.Bullet.Config config)
    {
        if (isBack == false)
        {
            if (config.target == null)
            {
                trans.position += config.shootDirection * config.flySpeed * Time.deltaTime;
                float dis = Vector3.Distance(config.spawnPos, trans.position);
                if (dis >= config.atkRange)
                {
                    isBack = true;
                }
            }
            else
            {
                // This branch never sets isBack; with a target, the turn back comes only from
                // OnTriggerEnter.
                trans.position = Vector3.MoveTowards(trans.position, config.target.HurtPos, config.flySpeed * Time.deltaTime);
            }
        }
        else
        {
            trans.position = Vector3.MoveTowards(trans.position, config.shooter.HurtPos, config.flySpeed * Time.deltaTime);
            float disB = Vector3.Distance(trans.position, config.shooter.HurtPos);
            // The return ends on distance, not on a collider, since OnTriggerEnter only reacts to
            // actors of other teams and the shooter is on its own team.
            if (disB <= 0.5f)
            {
                this.enabled = false;
                Destroy(gameObject, 0.2f);
                if (OnBulletBacked != null) { OnBulletBacked(); }
            }
        }
    }

    protected override void OnTriggerEnter(Collider other)
    {
        Actor actor = other.GetComponent<Actor>();
        if (actor && actor.actorProperties.Team != config.shooter.actorProperties.Team)
        {
            CreateHitEffectOnClient();
            Debug.Log(">>>>>>>>>>>>>>>>>Skill_2002 Bullet OnTriggerEnter");
            if (OnBulletHit != null)
            {
                OnBulletHit();
                // Clearing the callback means a later enemy touched on the way back still plays
                // the hit effect but never raises OnBulletHit again.
                OnBulletHit = null;
            }
            isBack = true;
        }
    }
}

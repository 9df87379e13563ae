/*
 * Shows a two-way effect. The bullet flies out to the target or to atkRange, while a copy made in
 * SetInfo starts at the far end and flies back to the shooter at the same speed. OnFlyUpdate moves
 * both each frame until End, which disables updates, removes both objects and raises OnFinish.
 * SetInfo has to run first, or there is no copy to move.
 */
using UnityEngine;
using SolreTor;
using System;

public class Bullet_TwoWay : Bullet
{
    public Action OnFinish;
    internal Transform clone;

    internal override void SetInfo(Actor shooter, Vector3 shootDirection, Actor target, ActorCombat.Effect hitEffect, ActorCombat.Effect endEffect, float flySpeed, float atkRange, HurtData hurtData)
    {
        base.SetInfo(shooter, shootDirection, target, hitEffect, endEffect, flySpeed, atkRange, hurtData);
        // The copy is made after base.SetInfo so config.atkRange is already filled. Removing the
        // copy's own Bullet_TwoWay leaves it as a plain visual that only this bullet moves. It is
        // also removed after 2 s whatever happens.
        clone = Instantiate(this.gameObject).transform;
        Destroy(clone.gameObject, 2f);
        Destroy(clone.GetComponent<Bullet_TwoWay>());
        if (target)
        {
            clone.position = target.HurtPos;
        }
        else
        {
            // With no target, the copy starts atkRange in front of the shooter's HurtPos along its
            // forward axis; for example, 5 units ahead when atkRange is 5.
            clone.position = shooter.HurtPos + shooter.trans.forward * config.atkRange;
        }
        // Turns the copy to face the shooter, the point it will fly toward.
        clone.LookAt(shooter.HurtPos);
    }

    protected override void OnFlyUpdate(SolreTor.Bullet.Config config)
    {
        if (config.target == null)
        {
            trans.position += config.shootDirection * config.flySpeed * Time.deltaTime;
            float dis = Vector3.Distance(config.spawnPos, trans.position);
            if (dis >= config.atkRange)
            {
                End();
            }
        }
        else
        {
            trans.position = Vector3.MoveTowards(trans.position, config.target.HurtPos, config.flySpeed * Time.deltaTime);
            float dis = Vector3.Distance(trans.position, config.target.HurtPos);
            // Homing ends on distance here because OnTriggerEnter is empty. Only this branch plays
            // the hit effect; reaching atkRange with no target ends silently.
            if (dis <= 0.5f)
            {
                CreateHitEffectOnClient();
                End();
            }
        }
        // The check is needed because the copy may already be gone through its 2 s timer while the
        // bullet is still flying.
        if (clone)
        {
            clone.position = Vector3.MoveTowards(clone.position, config.shooter.HurtPos, config.flySpeed * Time.deltaTime);
        }
    }

    private void End()
    {
        enabled = false;
        if (clone)
        {
            Destroy(clone.gameObject, 0.1f);
        }

        Destroy(gameObject, 0.2f);
        if (OnFinish != null)
        {
            OnFinish();
        }
    }

    protected override void OnTriggerEnter(Collider other)
    {

    }
}

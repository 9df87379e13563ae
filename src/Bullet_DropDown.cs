/*
 * Drops the bullet straight down with a growing speed until it reaches the target's height, or y =
 * 0 with no target. It then stops updating and plays the end effect. With a target it also plays
 * the hit effect and raises OnBulletHit, and it destroys itself 0.2 s later.
 */
using UnityEngine;
using SolreTor;

/// <summary>
/// 瞬间下落的特效
/// </summary>
public class Bullet_DropDown : Bullet
{
    private float speed;

    public System.Action OnBulletHit;

    protected override void OnFlyUpdate(SolreTor.Bullet.Config config)
    {
        float endPosY = 0f;
        if (config.target)
        {
            endPosY = config.target.trans.position.y;
        }
        trans.position -= new Vector3(0, speed * Time.deltaTime, 0);
        // Speed starts at 0, so flySpeed works as an acceleration: with flySpeed 20, the fall
        // speed is 20 units per second after one second.
        speed += config.flySpeed * Time.deltaTime;
        if (trans.position.y <= endPosY)
        {
            this.enabled = false;
            CreateEndEffectOnClient();
            if (config.target)
            {
                CreateHitEffectOnClient();
                if (OnBulletHit != null)
                {
                    OnBulletHit();
                }
            }
            Destroy(gameObject, 0.2f);
        }
    }

    /// <summary>
    /// Left empty, so collisions never end the fall; only the height check above does.
    /// </summary>
    protected override void OnTriggerEnter(Collider other)
    {

    }
}

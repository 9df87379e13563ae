/*
 * Runs a flash-in attack on a configurable skill index: OnStart plays the animation and leaves
 * flow at None, and nothing in this class leaves None until StartFlash is called. From there
 * OnUpdate moves the actor next to the target, triggers the attack effects, waits for the attack
 * animation and returns to the recorded origin, then Finish ends the round. The owning side
 * schedules the broadcasts through BTimer; every client receives them in ClientSpawnEffect or
 * OnClientPlayBodyEffect, which re-resolve target from the net ids and apply hit visuals and
 * damage.
 */
using System;
using SolreTor;
using UnityEngine;
using Room;

public class Skill_SimpleAtk : Skill {

    protected Flow flow;//技能流程
    /// <summary>
    /// On the owning side this is the last enemy found in OnStart; on clients it is the first actor
    /// matching the received ids.
    /// </summary>
    protected Room.MyActor target;
    protected uint[] targetIds;

    /// <summary>
    /// In units per second; FlashBack uses 80% of it, 16 units per second.
    /// </summary>
    private float shanxianSpeed = 20f;

    protected Vector3 originPos;//原来位置
    protected Vector3 shanxianPos;//闪现位置

    protected enum Flow {
        None,
        Flash,
        NorAtk,
        FlashBack
    }

    /// <summary>
    /// The caller chooses the starting skill index; it is passed through to the base constructor
    /// unchanged.
    /// </summary>
    public Skill_SimpleAtk(int skillIndex)
        : base(SolreTor.Skill.Type.Skill, skillIndex) {

    }

    protected override void OnStart() {
        // None makes OnUpdate do nothing until StartFlash sets Flash.
        flow = Flow.None;
        PlaySkillAnim(true);
        // Same target search as in the flow skills: the last actor of another team wins, and with
        // none the old target is kept.
        if ( this.actor.HasAuthority ) {
            SolreTor.Actor[] others = Actor.FindAllActorsInScene();
            for ( int i = 0; i < others.Length; i++ ) {
                if ( others[i].actorProperties.Team != this.actor.actorProperties.Team ) {
                    this.target = others[i] as MyActor;
                    this.targetIds = new uint[] { this.target.actorNetwork.netId.Value };
                }
            }
        }
    }

    /// <summary>
    /// Runs only on the owning side; effects 0 and 1 are broadcast through timers after their own
    /// spawnDelay, and only if they have a particle.
    /// </summary>
    protected void ExcuteAtkEffects() {
        if ( this.actor.HasAuthority ) {
            //1、按技能配置表播放子弹飞行和无碰撞爆炸特效
            ActorCombat.Effect puGongFlyEffObj = config.effects[0];
            if ( puGongFlyEffObj.particle ) {
                BTimer.Instance.InvokeWithParams(puGongFlyEffObj.spawnDelay, BroadcastSpawnEffect, new object[] { 0 });
            }
            //2、按技能配置表播放击中目标后的特效
            ActorCombat.Effect bruiseEffectObj = config.effects[1];
            if ( bruiseEffectObj.particle ) {
                BTimer.Instance.InvokeWithParams(bruiseEffectObj.spawnDelay, BroadcastSpawnEffect, new object[] { 1 });
            }

            // Actor "1010" broadcasts effects 3 and 4 at once, with an empty HurtData.
            switch ( this.actor.actorId ) {
                case "1010"://本身有推进特效
                    BroadcastPlayOrSpawnEffect(3, this.actor.trans.forward, targetIds, new HurtData());
                    BroadcastPlayOrSpawnEffect(4, this.actor.trans.forward, targetIds, new HurtData());
                    break;
            }
        }
    }

    /// <summary>
    /// Timer callback; it skips a dead or destroyed actor and sends a fresh HurtData with the
    /// actor's Atk, keyed by the index stored in the array.
    /// </summary>
    private void BroadcastSpawnEffect(object[] paramers) {
        if ( this.actor && !this.actor.HasDie ) {
            int index = (int)paramers[0];
            HurtData hurtData = new HurtData();
            hurtData.damage = this.actor.actorProperties.Atk;
            BroadcastPlayOrSpawnEffect(index, this.actor.trans.forward, this.targetIds, hurtData);
        }
    }

    protected void StartFlash() {
        this.originPos = this.actor.trans.position;//记录原始位置，用于闪现回
        if ( target ) {//有目标，闪现目标方向，有一定距离
            // Example: a target at (0,0,10) facing -Z puts the flash point at (0,0,7.5), 2.5 units
            // in front of it; with no target the actor moves 5 units along its own forward.
            this.shanxianPos = this.target.trans.position + this.target.trans.forward * 2.5f;
        } else {//没目标就按朝向闪现一定的距离
            this.shanxianPos = this.actor.trans.position + this.actor.trans.forward * 5f;
        }

        //改为闪现并播放，记录流程
        ChangeSkillIndexTo(MyActor.shanxianSkillIndex);
        // Here the flash effect starts before the animation, and it uses the config current after
        // the index switch.
        PlayFlashEffects(config);
        PlaySkillAnim(false);
        this.flow = Flow.Flash;//转到闪现位置
    }

    protected override void OnUpdate() {
        switch ( flow ) {
            case Flow.Flash:
                // MoveTowards never overshoots, and reaching within 0.5 units snaps the actor onto
                // the point.
                actor.trans.position = Vector3.MoveTowards(actor.trans.position, this.shanxianPos, shanxianSpeed * Time.deltaTime);
                if ( Vector3.Distance(actor.trans.position, this.shanxianPos) <= 0.5f ) {
                    actor.trans.position = this.shanxianPos;
                    ChangeSkillIndexTo(MyActor.pugongSkillIndex);
                    PlaySkillAnim(false);
                    // The attack effects fire at arrival, after the switch to the NorAtk index.
                    ExcuteAtkEffects();
                    flow = Flow.NorAtk;
                }
                break;
            case Flow.NorAtk:
                AnimatorStateInfo info = actor.animator.GetCurrentAnimatorStateInfo(0);
                if ( info.IsName(config.animName) ) {//一个动画，此处检测动画完成进入下扇形效果
                    // Unlike the flow skills there is no flash check here: NorAtk always moves on
                    // to FlashBack once the animation passes animFinishTime.
                    if ( info.normalizedTime > animFinishTime ) {
                        flow = Flow.FlashBack;
                    }
                }
                break;
            case Flow.FlashBack:
                // Return at 0.8 speed; for example, 10 units take about 0.6 seconds before the
                // snap and Finish.
                actor.trans.position = Vector3.MoveTowards(actor.trans.position, this.originPos, shanxianSpeed * 0.8f * Time.deltaTime);
                if ( Vector3.Distance(actor.trans.position, this.originPos) <= 0.5f ) {
                    actor.trans.position = this.originPos;
                    Finish();
                }
                break;
        }
    }

    protected override void OnClientPlayBodyEffect(int effectIndex, Vector3 shootDirection, uint[] targetNetIds, HurtData hurtData) {
        this.targetIds = targetNetIds;
        Actor[] others = Actor.FindNetActorsByIds(this.targetIds);
        if ( others.Length > 0 ) {
            this.target = others[0] as MyActor;
        }
        // Schedules the hit on index 1 when effects[1] has a parented particle, and on index 0
        // when it has none; an unparented effects[1] particle is left to ClientSpawnEffect.
        if ( target ) {
            //客户端在本端自动产生产生手持特效击中目标后的产生的特效
            if ( !config.effects[1].particle || config.effects[1].particle.transform.parent ) {
                if ( config.effects[1].particle ) {
                    if ( effectIndex == 1 ) {
                        BTimer.Instance.InvokeWithParams(config.effects[2].spawnDelay, SpawnHitEffectForBodyEffect, new object[] { hurtData });
                    }
                } else {
                    if ( effectIndex == 0 ) {
                        BTimer.Instance.InvokeWithParams(config.effects[2].spawnDelay, SpawnHitEffectForBodyEffect, new object[] { hurtData });
                    }
                }
            }
        }
        switch ( actor.actorId ) {
            case "1010":
                if ( effectIndex == 3 || effectIndex == 4 ) {
                    //播放推进拖线特效并在动画结束是关闭（此处和技能配置文件中使用lifeTime控制时间，性质一样）
                    ActorCombat.Effect tuijinEffect = config.effects[effectIndex];
                    // For actor 1010, trail and particles run for lifeTime seconds, after which
                    // Stop1010Effect turns them off.
                    tuijinEffect.particle.GetComponent<TrailRenderer>().enabled = true;
                    tuijinEffect.particle.GetComponentInChildren<ParticleSystem>().Play();
                    BTimer.Instance.InvokeWithParams(tuijinEffect.lifeTime, Stop1010Effect, new object[] { tuijinEffect });
                }
                break;
        }
    }

    private void Stop1010Effect(object[] paramers) {
        ActorCombat.Effect tuijinEffect = (ActorCombat.Effect)paramers[0];
        tuijinEffect.particle.GetComponent<TrailRenderer>().enabled = false;
        tuijinEffect.particle.GetComponentInChildren<ParticleSystem>().Stop();
    }

    private void SpawnHitEffectForBodyEffect(object[] paramers) {
        if ( this.actor && !this.actor.HasDie ) {
            HurtData hurtData = (HurtData)paramers[0];
            // The hit effect is looked up when the timer fires, and target is read at that time
            // too.
            ActorCombat.Effect bruiseEffectObj = GetEffectByIndex(2);
            if ( bruiseEffectObj.particle ) {
                GameObject bruise = GameObject.Instantiate(bruiseEffectObj.particle, this.target.HurtPos, Quaternion.identity) as GameObject;
                UnityEngine.Object.Destroy(bruise, 2.0f);
            }
            // Damage comes from the HurtData captured when the body effect was received.
            this.target.HurtOnClient(this.actor, hurtData);
        }
    }

    /*******************************************************/
    protected override void ClientSpawnEffect(int effectIndex, Vector3 shootDirection, uint[] targetNetIds, HurtData hurtData) {
        // Acts only when effects[1] has a particle that is not parented to the character, and only
        // for the broadcast of index 1; index 0 spawns nothing here.
        if ( config.effects[1].particle && !config.effects[1].particle.transform.parent ) {
            if ( effectIndex == 1 ) {//飞行效果在飞行时释放，碰撞效果在碰撞时释放
                ActorCombat.Effect effectObj = GetEffectByIndex(effectIndex);
                if ( effectObj.particle ) {
                    Vector3 pos = effectObj.createPoint ? effectObj.createPoint.position : this.actor.HurtPos;
                    GameObject go = GameObject.Instantiate(effectObj.particle, pos, Quaternion.identity) as GameObject;
                    // The object lives for 5 seconds, whether or not the bullet has reached its
                    // target.
                    GameObject.Destroy(go, 5.0f);
                    shootDirection = this.actor.trans.TransformDirection(Vector3.forward);
                    this.targetIds = targetNetIds;
                    Actor[] others = Actor.FindNetActorsByIds(targetNetIds);
                    if ( others.Length > 0 ) {
                        this.target = others[0] as MyActor;
                    }
                    Bullet bullet = go.AddComponent<Bullet_Simple>();
                    // Flies toward the first resolved target with effects[2] as the hit effect,
                    // the effect's flySpeed and atkRange.
                    bullet.SetInfo(this.actor, shootDirection, this.target, config.effects[2], null, effectObj.flySpeed, MyActorProperties.atkRange, hurtData);
                }
            }
        }

    }

    protected override void OnFinish() {
        // Sends HasAuthority with the event, then ends this actor's round.
        EventManager.SendEvent(EventNames.OnSkillFinish, new object[] { this.actor.HasAuthority });
        (this.actor as MyActor).MyRoundEnd();
    }

    protected override void OnInterrupt() {
    }

    /// <summary>
    /// True when the actor has at least 7 skill configs.
    /// </summary>
    protected bool HaveFlashAnim() {
        return this.actor.actorCombat.skillConfigs.Count >= 7;
    }

    /// <summary>
    /// Plays only effects[0] of the given config, and requires that particle to be a child object;
    /// an unparented particle is only logged.
    /// </summary>
    private void PlayFlashEffects(ActorCombat.SkillConfig flashConfig) {
        if ( flashConfig.effects.Count > 0 ) {//最多一个特效
            ActorCombat.Effect effectObj = flashConfig.effects[0];
            if ( effectObj.particle ) {
                //需要挂载本地
                if ( effectObj.particle.transform.parent ) {
                    // A missing particle or trail component is skipped here and again in
                    // StopFlashEffects.
                    ParticleSystem particle = effectObj.particle.GetComponentInChildren<ParticleSystem>();
                    if ( particle ) {
                        particle.Play();
                    }
                    TrailRenderer trail = effectObj.particle.GetComponentInChildren<TrailRenderer>();
                    if ( trail ) {
                        trail.enabled = true;
                    }
                    //一段时间不可见
                    BTimer.Instance.InvokeWithParams(effectObj.lifeTime, StopFlashEffects, new object[] { particle, trail });
                } else {
                    Debug.LogError(actor.actorId + "的闪现特效请拖到角色子集并关联");
                }
            }
        }
    }

    /// <summary>
    /// Receives the same two-element array, particle first and then trail, and checks each entry
    /// for null before stopping it.
    /// </summary>
    private void StopFlashEffects(object[] paramers) {
        if ( paramers[0] != null )
            ((ParticleSystem)paramers[0]).Stop();
        if ( paramers[1] != null )
            ((TrailRenderer)paramers[1]).enabled = false;
    }

}

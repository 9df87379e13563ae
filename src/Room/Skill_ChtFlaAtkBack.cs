/*
 * Drives a skill through four stages in OnUpdate: YinChang, Flash, NorAtk and FlashBack. In
 * YinChang the owning (authority) side broadcasts effect 0 once its spawn delay has passed. When
 * the animation passes animFinishTime, the skill flashes toward the target if the actor has a
 * flash config, otherwise it goes straight to NorAtk. NorAtk broadcasts the attack effects with
 * Atk damage; when its animation ends the actor flashes back to the recorded origin and the skill
 * finishes, ending the round. Every client receives the broadcasts through ClientSpawnEffect and
 * OnClientPlayBodyEffect, which refresh the shared target and targetIds from the net ids and
 * dispatch on the current skill index.
 */
using SolreTor;
using Res;
using UI;
using UnityEngine;

namespace Room {
    /// <summary>
    /// 技能类型：吟唱、闪现、普攻、闪现回（需要根据角色的动画剪辑动画对象的Spawn Delay）
    /// </summary>
    public class Skill_ChtFlaAtkBack: Skill {
        /// <summary>
        /// Set in OnStart on the authority side, and reset by each client callback to the first
        /// actor found for the received net ids; an empty lookup leaves the old value.
        /// </summary>
        protected MyActor target;
        /// <summary>
        /// Sent with every broadcast so that remote clients can resolve the same target.
        /// </summary>
        protected uint[] targetIds;
        /// <summary>
        /// Accumulates Time.deltaTime during NorAtk; it is reset to 0 on every entry into NorAtk,
        /// whether from YinChang or from Flash.
        /// </summary>
        protected float spawnEffTimer;//产生特效计时器
        /// <summary>
        /// Guards NorAtk so that its broadcasts happen once per attack, even though OnUpdate runs
        /// every frame.
        /// </summary>
        private bool hasSpawnedNorAtkEff = false;//是否已经产生普攻特效
        protected bool hasSpawnYinChangEff = false;//是否已经产生吟唱特效
        protected float spawnYinChangEffTimer;//产生吟唱特效计时器
        protected bool hasYinChangAnimFinish = false;//是否吟唱动画已经结束
        /// <summary>
        /// OnStart sets this to true, so in this class the move out of YinChang waits only for the
        /// animation; this is the only place the flag is assigned here.
        /// </summary>
        protected bool hasYinChangDoSomethingFinish = false;//是否已经完成对吟唱效果的处理

        protected Flow flow;
        /// <summary>
        /// When non-null, this replaces the configured particle of the YinChang effect in
        /// ClientSpawnYinChangEffect.
        /// </summary>
        protected GameObject yinchangEffectPrefab;//指定的吟唱特效预制件（比如已经初始化好子弹方向、拖尾颜色等）

        /// <summary>
        /// In world units per second: 20 gives about 0.33 units per frame at 60 fps, and FlashBack
        /// uses 0.8 of it, 16 units per second.
        /// </summary>
        private float shanxianSpeed = 20f;//闪现速度
        /// <summary>
        /// Recorded only when a flash starts, because FlashBack is reached only in that case.
        /// </summary>
        protected Vector3 originPos;//原来位置
        protected Vector3 shanxianPos;//闪现位置

        protected enum Flow {
            YinChang, Flash, NorAtk, FlashBack
        }

        /// <summary>
        /// Passes the Skill type and 2 to the base constructor.
        /// </summary>
        public Skill_ChtFlaAtkBack()
            : base(SolreTor.Skill.Type.Skill, 2) {
        }

        protected override void OnStart() {
            // The skill index is switched before PlaySkillAnim, so the animation and the config
            // read in the YinChang stage belong to the YinChang index.
            ChangeSkillIndexTo(MyActor.yinchangSkillIndex);
            this.hasSpawnYinChangEff = false;
            this.spawnYinChangEffTimer = 0.0f;
            this.hasYinChangAnimFinish = false;
            // Starts true, so that the YinChang stage does not wait on any extra processing.
            this.hasYinChangDoSomethingFinish = true;
            flow = Flow.YinChang;
            PlaySkillAnim(false);
            // Only the owning side picks a target; other clients learn it from the net ids in the
            // broadcasts.
            if ( actor.HasAuthority ) {
                Actor[] others = Actor.FindAllActorsInScene();
                for ( int i = 0; i < others.Length; i++ ) {
                    // The loop keeps overwriting target, so the last actor of another team in the
                    // scene array wins; with no enemy, target and targetIds keep their earlier
                    // values.
                    if ( others[i].actorProperties.Team != this.actor.actorProperties.Team ) {
                        this.target = others[i] as MyActor;
                        this.targetIds = new uint[] { this.target.actorNetwork.netId.Value };
                    }
                }
            }
        }

        /// <summary>
        /// OnUpdate calls exactly one stage handler per frame, and each handler sets flow to move
        /// to the next stage.
        /// </summary>
        protected override void OnUpdate() {
            switch ( flow ) {
                case Flow.YinChang:
                    OnYinChangUpdate();
                    break;
                case Flow.Flash:
                    OnFlashUpdate();
                    break;
                case Flow.NorAtk:
                    OnNormalAttackUpdate();
                    break;
                case Flow.FlashBack:
                    OnFlashBackUpdate();
                    break;
            }
        }

        protected virtual void OnYinChangUpdate() {
            // The broadcast is made only by the owning side; the animation check further down runs
            // on every instance.
            if ( actor.HasAuthority ) {//这段放在自己身上，确保产生特效时摄像机视角复原
                // With no configured effect this logs an error on every frame and never
                // broadcasts, but the stage can still advance once the animation ends.
                if ( config.effects.Count == 0 ) {
                    Debug.LogError("角色" + actor.actorId + "吟唱技能必须有且只有一个特效，无需拖放粒子对象，但要根据Anim Name动画剪辑调好Spawn Delay参数");
                } else {
                    if ( !hasSpawnYinChangEff ) {//先产生吟唱特效
                        ActorCombat.Effect yinchangEffObj = config.effects[0];
                        //客户端产生无碰撞效果本身的吟唱特效
                        spawnYinChangEffTimer += Time.deltaTime;
                        // For example, with a spawnDelay of 0.5 at 60 fps, the broadcast goes out
                        // on about the 30th frame; hasSpawnYinChangEff then stops the timer.
                        if ( spawnYinChangEffTimer >= yinchangEffObj.spawnDelay ) {
                            BroadcastPlayOrSpawnEffect(0, actor.trans.forward, this.targetIds, new HurtData());
                            hasSpawnYinChangEff = true;
                        }
                    }
                }
            }
            // Layer 0 is checked, and only while the current state is this config's animation;
            // normalizedTime above animFinishTime counts as finished.
            AnimatorStateInfo info = actor.animator.GetCurrentAnimatorStateInfo(0);
            if ( info.IsName(config.animName) ) {//监测吟唱动画是否完成
                if ( info.normalizedTime > animFinishTime ) {
                    this.hasYinChangAnimFinish = true;
                    this.actor.PlayAnim("idle", 0.5f);//播放idle动画，防止全是背影
                }
            }

            //处理完成吟唱动画且处理完吟唱效果后，检测是否有闪现动画，有就闪现，没有就平砍
            if ( hasYinChangAnimFinish && hasYinChangDoSomethingFinish ) {
                // The same check decides the end of NorAtk, so an actor that does not flash here
                // also never flashes back.
                if ( haveFlashAnim() ) {
                    this.originPos = this.actor.trans.position;//记录原始位置，用于闪现回
                    if ( target ) {//有目标，闪现目标方向，有一定距离
                        // Example: a target at (0,0,10) facing -Z gives (0,0,7.5), which is 2.5
                        // units in front of the target along its own facing.
                        this.shanxianPos = this.target.trans.position + this.target.trans.forward * 2.5f;
                    } else {//没目标就按朝向闪现一定的距离
                        // Example: an actor at the origin facing +Z flashes to (0,0,5).
                        this.shanxianPos = this.actor.trans.position + this.actor.trans.forward * 5f;
                    }

                    //改为闪现并播放，记录流程
                    ChangeSkillIndexTo(MyActor.shanxianSkillIndex);
                    PlaySkillAnim(false);
                    // Called after switching to the flash index, so the config passed in is the
                    // one current at that point.
                    PlayFlashEffects(config);
                    this.flow = Flow.Flash;//转到闪现位置
                } else {//没有闪现动画且吟唱完成后，开始平砍
                    // No flash: attack in place, and reset the NorAtk timer and guard for this
                    // attack.
                    ChangeSkillIndexTo(MyActor.pugongSkillIndex);
                    PlaySkillAnim(false);
                    spawnEffTimer = 0.0f;
                    hasSpawnedNorAtkEff = false;
                    flow = Flow.NorAtk;
                }
            }
        }

        protected virtual void OnFlashUpdate() {
            // MoveTowards never overshoots, so the actor approaches shanxianPos by at most speed
            // times deltaTime each frame.
            actor.trans.position = Vector3.MoveTowards(actor.trans.position, this.shanxianPos, shanxianSpeed * Time.deltaTime);
            // Within 0.5 units the position snaps onto the target point, so the loop ends even
            // though the step size varies.
            if ( Vector3.Distance(actor.trans.position, this.shanxianPos) <= 0.5f ) {
                actor.trans.position = this.shanxianPos;
                ChangeSkillIndexTo(MyActor.pugongSkillIndex);
                PlaySkillAnim(false);
                spawnEffTimer = 0.0f;
                hasSpawnedNorAtkEff = false;
                flow = Flow.NorAtk;
            }
        }

        /// <summary>
        /// 已通过本文件的一个辅助方法解决了获取动画配置文件的问题（敌方回合时，客户端无技能配置文件）
        /// </summary>
        protected virtual void OnNormalAttackUpdate() {
            // As in YinChang, only the owning side broadcasts, and only once per attack.
            if ( actor.HasAuthority ) {//这段放在自己身上，确保产生特效时摄像机视角复原
                if ( !hasSpawnedNorAtkEff ) {
                    //确保产生飞线撞击的特效，因为对方咱们有粒子对象，客户端产生无碰撞效果本身的特效和飞行特效（已在Effect类型中声明）
                    ActorCombat.Effect puGongFlyEffObj = config.effects[0];
                    // If effects[0] has no particle, the delay of effects[1] times the attack;
                    // indices 0 and 1 are broadcast together either way.
                    if ( puGongFlyEffObj.particle == null ) {//未挂载粒子对象时按第二个特效计时
                        puGongFlyEffObj = config.effects[1];
                    }
                    spawnEffTimer += Time.deltaTime;
                    if ( spawnEffTimer >= puGongFlyEffObj.spawnDelay ) {
                        // One HurtData carrying the actor's Atk is shared by every broadcast of
                        // this attack.
                        HurtData hurtData = new HurtData();
                        hurtData.damage = actor.actorProperties.Atk;
                        BroadcastPlayOrSpawnEffect(0, actor.trans.forward, this.targetIds, hurtData);
                        BroadcastPlayOrSpawnEffect(1, actor.trans.forward, this.targetIds, hurtData);
                        // Actor "1010" also broadcasts effects 3 and 4; OnClientPlayBodyEffect
                        // turns those on and later off.
                        switch ( actor.actorId ) {
                            case "1010"://本身有推进特效
                                BroadcastPlayOrSpawnEffect(3, actor.trans.forward, this.targetIds, hurtData);
                                BroadcastPlayOrSpawnEffect(4, actor.trans.forward, this.targetIds, hurtData);
                                break;
                        }
                        hasSpawnedNorAtkEff = true;
                    }
                }
            }

            AnimatorStateInfo info = actor.animator.GetCurrentAnimatorStateInfo(0);
            if ( info.IsName(config.animName) ) {//监测平砍目标动画是否完成，公共这段
                // This end-of-animation check runs on every instance, so every instance advances
                // the flow the same way.
                if ( info.normalizedTime > animFinishTime ) {
                    if ( haveFlashAnim() ) {//有闪现，转闪现
                        ChangeSkillIndexTo(MyActor.shanxianSkillIndex);
                        PlaySkillAnim(false);
                        flow = Flow.FlashBack;
                    } else {
                        // Without a flash config no origin was recorded, so the skill finishes at
                        // the attack position.
                        Finish();//没有该值内离开效果，直接完成流程，进入回合结束
                    }
                }
            }
        }

        protected virtual void OnFlashBackUpdate() {
            // Example: returning from 10 units away at 16 units per second takes about 0.6 seconds
            // before the 0.5-unit snap.
            actor.trans.position = Vector3.MoveTowards(actor.trans.position, this.originPos, shanxianSpeed * 0.8f * Time.deltaTime);
            if ( Vector3.Distance(actor.trans.position, this.originPos) <= 0.5f ) {
                actor.trans.position = this.originPos;
                Finish();
            }
        }

        /*******************************************************/
        protected override void OnFinish() {
            // Sends the event with the network authority flag, then ends the round; both run on
            // every instance that reaches Finish.
            EventManager.SendEvent(EventNames.OnSkillFinish, new object[] { this.actor.actorNetwork.hasAuthority });
            ( actor as MyActor ).MyRoundEnd();
        }

        protected override void OnInterrupt() {

        }

        /// <summary>
        /// For the NorAtk index, schedules the hit effect effects[2] after its spawnDelay when
        /// effects[1] has no particle, or when its particle is parented to the character. If
        /// effects[1] has an unparented particle, nothing is scheduled here.
        /// </summary>
        protected override void OnClientPlayBodyEffect(int effectIndex, Vector3 shootDirection, uint[] targetNetIds, HurtData hurtData) {
            this.targetIds = targetNetIds;
            Actor[] others = Actor.FindNetActorsByIds(this.targetIds);
            if ( others.Length > 0 ) {
                this.target = others[0] as MyActor;
            }
            if ( target && currSkillIndex == MyActor.pugongSkillIndex ) {
                //客户端在本端自动产生产生手持特效击中目标后的产生的特效
                if ( !config.effects[1].particle || config.effects[1].particle.transform.parent ) {
                    // With an attached particle, the hit follows the broadcast of index 1; without
                    // one, it follows index 0, so each attack schedules only one hit.
                    if ( config.effects[1].particle ) {
                        if ( effectIndex == 1 ) {
                            BTimer.Instance.InvokeWithParams(config.effects[2].spawnDelay, SpawnHitEffectForBodyEffect, new object[] { config.effects[2], hurtData });
                        }
                    } else {
                        if ( effectIndex == 0 ) {
                            BTimer.Instance.InvokeWithParams(config.effects[2].spawnDelay, SpawnHitEffectForBodyEffect, new object[] { config.effects[2], hurtData });
                        }
                    }
                }
            }
            switch ( actor.actorId ) {
                case "1010":
                    if ( effectIndex == 3 || effectIndex == 4 ) {
                        //播放推进拖线特效并在动画结束是关闭（此处和技能配置文件中使用lifeTime控制时间，性质一样）
                        ActorCombat.Effect tuijinEffect = config.effects[effectIndex];
                        // Trail and particles are switched on now and switched off by
                        // Stop1010Effect after lifeTime seconds.
                        tuijinEffect.particle.GetComponent<TrailRenderer>().enabled = true;
                        tuijinEffect.particle.GetComponentInChildren<ParticleSystem>().Play();
                        BTimer.Instance.InvokeWithParams(tuijinEffect.lifeTime, Stop1010Effect, new object[] { tuijinEffect });
                    }
                    break;
            }

        }

        /// <summary>
        /// Undoes the two changes made in OnClientPlayBodyEffect for actor 1010; the effect comes
        /// in through the timer's parameter array.
        /// </summary>
        private void Stop1010Effect(object[] paramers) {
            ActorCombat.Effect tuijinEffect = (ActorCombat.Effect)paramers[0];
            tuijinEffect.particle.GetComponent<TrailRenderer>().enabled = false;
            tuijinEffect.particle.GetComponentInChildren<ParticleSystem>().Stop();
        }

        /// <summary>
        /// 在Body方式播放特效时，是否需要处理碰撞后的特效与其他方式的区别
        /// 此处是对手持武器特效：自己身上误判，手持特效在击中点后的特效自己客户端本身产生
        /// </summary>
        /// <param name="paramers"></param>
        private void SpawnHitEffectForBodyEffect(object[] paramers) {
            // The timer may fire after the actor has died or been destroyed; in that case neither
            // the visual nor the damage is applied.
            if ( this.actor && !this.actor.HasDie ) {
                ActorCombat.Effect bruiseEffectObj = (ActorCombat.Effect)paramers[0];
                HurtData hurtData = (HurtData)paramers[1];
                if ( bruiseEffectObj.particle ) {
                    // Uses the target stored when the timer fires, which a later callback may have
                    // replaced; the copy is removed after 2 seconds.
                    GameObject bruise = GameObject.Instantiate(bruiseEffectObj.particle, this.target.HurtPos, Quaternion.identity) as GameObject;
                    UnityEngine.Object.Destroy(bruise, 2.0f);
                }
                // Damage is applied here, on every client that ran the timer, from the HurtData
                // captured at scheduling time.
                this.target.HurtOnClient(this.actor, hurtData);
            }
        }

        /*******************************************************/
        protected override void ClientSpawnEffect(int effectIndex, Vector3 shootDirection, uint[] targetNetIds, HurtData hurtData) {
            // Each broadcast re-resolves the target before dispatching, so the handlers below
            // always see the ids that came with it.
            this.targetIds = targetNetIds;
            Actor[] others = Actor.FindNetActorsByIds(this.targetIds);
            if ( others.Length > 0 ) {
                this.target = others[0] as MyActor;
            }
            // Only the YinChang and NorAtk indices spawn anything here; a broadcast under any
            // other index does nothing.
            if ( currSkillIndex == MyActor.yinchangSkillIndex ) {
                ClientSpawnYinChangEffect(effectIndex, shootDirection, targetNetIds, hurtData);
            } else if ( currSkillIndex == MyActor.pugongSkillIndex ) {
                ClientSpawnPuGongEffect(effectIndex, shootDirection, targetNetIds, hurtData);
            }
        }

        protected virtual void ClientSpawnYinChangEffect(int effectIndex, Vector3 shootDirection, uint[] targetNetIds, HurtData hurtData) {
            GameObject go = null;
            ActorCombat.Effect yinchangEffectObj = GetEffectByIndex(effectIndex);
            GameObject prefab = yinchangEffectObj.particle;
            // When set, the prefab field wins over the configured particle.
            if ( yinchangEffectPrefab ) {
                prefab = yinchangEffectPrefab;
            }
            if ( prefab ) {
                // The spawn point is createPoint if one is assigned, otherwise the actor's
                // HurtPos.
                Vector3 pos = yinchangEffectObj.createPoint ? yinchangEffectObj.createPoint.position : this.actor.HurtPos;
                go = GameObject.Instantiate(prefab, pos, Quaternion.identity) as GameObject;
                GameObject.Destroy(go, 3.0f);
                // Shoot direction is replaced by the actor's world forward only when an object was
                // spawned; otherwise the hook gets a null object and the received direction.
                shootDirection = this.actor.trans.TransformDirection(Vector3.forward);
            }
            // This hook is empty here, so in the base class the spawned object only plays until
            // its 3-second destruction.
            OnClientSpawnedYinChangEffect(go, shootDirection, this.target, yinchangEffectObj.flySpeed, hurtData);
        }

        /// <summary>
        /// Same spawn rules as the YinChang version, but without the prefab override and with a
        /// 2-second lifetime.
        /// </summary>
        protected virtual void ClientSpawnPuGongEffect(int effectIndex, Vector3 shootDirection, uint[] targetNetIds, HurtData hurtData) {
            GameObject go = null;
            ActorCombat.Effect effectObj = GetEffectByIndex(effectIndex);
            if ( effectObj.particle ) {
                Vector3 pos = effectObj.createPoint ? effectObj.createPoint.position : this.actor.HurtPos;
                go = GameObject.Instantiate(effectObj.particle, pos, Quaternion.identity) as GameObject;
                GameObject.Destroy(go, 2.0f);
                shootDirection = this.actor.trans.TransformDirection(Vector3.forward);
            }
            OnClientSpawnedPuGongEffect(go, shootDirection, this.target, effectObj.flySpeed, hurtData);
        }

        protected virtual void OnClientSpawnedYinChangEffect(GameObject go, Vector3 shootDirection, Actor enemy, float flySpeed, HurtData hurtData) {

        }

        /// <summary>
        /// Turns the spawned object into a Bullet_Simple that flies toward the enemy, with
        /// effects[2] as its hit effect and atkRange as its range; the caller has already scheduled
        /// it to be destroyed after 2 seconds.
        /// </summary>
        protected virtual void OnClientSpawnedPuGongEffect(GameObject go, Vector3 shootDirection, Actor enemy, float flySpeed, HurtData hurtData) {
            if ( go ) {
                Bullet bullet = go.AddComponent<Bullet_Simple>();
                bullet.SetInfo(this.actor, shootDirection, enemy, config.effects[2], null, flySpeed, MyActorProperties.atkRange, hurtData);
            }
        }

        /**************************1.6新增辅助方法*************************/
        protected bool haveFlashAnim() {
            // Having at least 7 skill configs counts as having a flash animation; this count is
            // the only thing checked.
            return this.actor.actorCombat.skillConfigs.Count >= 7;
        }

        /// <summary>
        /// Only effects[0] of the config is used; its particle must already be a child object,
        /// which is then played and hidden again after lifeTime.
        /// </summary>
        private void PlayFlashEffects(ActorCombat.SkillConfig flashConfig) {
            if ( flashConfig.effects.Count > 0 ) {//最多一个特效
                ActorCombat.Effect effectObj = flashConfig.effects[0];
                if ( effectObj.particle ) {
                    //需要挂载本地
                    if ( effectObj.particle.transform.parent ) {
                        // Either component may be missing; StopFlashEffects checks each array
                        // entry for null.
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
                        // An unparented flash particle is reported here and never played.
                        Debug.LogError(actor.actorId + "的闪现特效请拖到角色子集并关联");
                    }
                }
            }
        }

        /// <summary>
        /// Stops whatever PlayFlashEffects managed to start, using the same two-element array
        /// order: particle first, then trail.
        /// </summary>
        private void StopFlashEffects(object[] paramers) {
            if ( paramers[0] != null )
                ((ParticleSystem)paramers[0]).Stop();
            if ( paramers[1] != null )
                ((TrailRenderer)paramers[1]).enabled = false;
        }
    }
}

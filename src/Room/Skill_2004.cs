/*
 * Runs a multi-stage combo skill as a per-frame state machine. OnStart switches to
 * wushuanglianjiSkillIndex, plays its animation and, on the authority side, picks an enemy and
 * schedules the buff effect. OnUpdate then goes through Flow.Buff, an optional Flash dash toward
 * the target, up to two normal attacks, and an optional FlashBack to the start position before
 * calling Finish. Effects are scheduled with BTimer and broadcast on the authority side, and the
 * client overrides react to them: ClientSpawnEffect adds Buff_2004 or fires a Bullet_Simple, and
 * OnClientPlayBodyEffect handles hits and effects attached to the body. The fields target,
 * targetIds and currSkillIndex are shared by all these paths, so the current skill index decides
 * how each incoming effect is handled.
 */
using UnityEngine;
using SolreTor;
using System.Collections.Generic;

namespace Room {
    public class Skill_2004 : Skill {

        /// <summary>
        /// Stages that OnUpdate goes through in this order: Buff, then Flash only when
        /// haveFlashAnim is true, then NorAtk, then FlashBack only when haveFlashAnim is true.
        /// </summary>
        protected enum Flow
        {
            Buff,
            Flash,
            NorAtk,
            FlashBack,
        }

        /// <summary>
        /// Current stage. OnStart resets it to Buff and only OnUpdate advances it.
        /// </summary>
        Flow flow;

        /// <summary>
        /// Enemy picked in OnStart on the authority side, or taken from the first received id in
        /// the client callbacks. When no actor of another team exists it stays as it was, and if it
        /// is null the Flash stage aims 5 units ahead of the actor instead.
        /// </summary>
        MyActor target;
        /// <summary>
        /// Net ids sent with every broadcast effect. OnStart sets at most one id, and the client
        /// callbacks overwrite it with whatever ids arrive.
        /// </summary>
        uint[] targetIds;


        /// <summary>
        /// Counts extra normal attacks made in the NorAtk stage. Together with the check times &lt;
        /// 1 it limits the combo to two normal attacks, or one when DeBuff_2020 is present.
        /// </summary>
        int times = 0;

        /// <summary>
        /// 无双连击技能的技能索引
        /// </summary>
        int wushuanglianjiSkillIndex = 4;

        /// <summary>
        /// 闪现速度
        /// </summary>
        float shanxianSpeed = 20f;

        /// <summary>
        /// Position before the dash. It is stored when the Flash stage starts and is the
        /// destination of FlashBack.
        /// </summary>
        Vector3 originPos;
        /// <summary>
        /// Dash destination: 2.5 units in front of the target along the target's forward axis, or 5
        /// units along the actor's own forward axis when there is no target.
        /// </summary>
        Vector3 shanxianPos;

        /// <summary>
        /// 水平方向闪现偏移
        /// </summary>
        static Dictionary<string, int> hx;
        /// <summary>
        /// 垂直方向闪现偏移
        /// </summary>
        static Dictionary<string, int> hy;

        /// <summary>
        /// Registers as a Skill with index 4. The table properties for "2004" are loaded only when
        /// the resource manager has finished initialising; otherwise this constructor does not set
        /// properties.
        /// </summary>
        public Skill_2004() : base(Type.Skill, 4)
        {
            if (Res.ResManager.Instance.hasInit)
            {
                properties = Res.ResManager.Instance.GetSkillPropertiesFromTable("2004");
            }
        }
        protected override void OnStart()
        {
            flow = Flow.Buff;
            // Switched before the animation and effect lookups. ClientSpawnEffect compares
            // currSkillIndex against wushuanglianjiSkillIndex to recognise the buff effect.
            ChangeSkillIndexTo(wushuanglianjiSkillIndex);
            PlaySkillAnim(false);

            // Resets the extra-attack counter, so a reused instance again allows a second normal
            // attack.
            times = 0;

            // Only the authority side picks the target and schedules effects. Other sides learn
            // the target from the ids in the broadcast.
            if (actor.HasAuthority)
            {
               var actors= Actor.FindAllActorsInScene();
                // The loop does not stop at the first match. With several enemies, the last one in
                // scene order becomes target and the only entry in targetIds.
                for(int i = 0; i < actors.Length; i++)
                {
                    if (actors[i].actorProperties.Team != actor.actorProperties.Team)
                    {
                        target = actors[i] as MyActor;
                        targetIds = new uint[] { target.actorNetwork.netId.Value };
                    }
                }

                //寻找无双连击Buff及其粒子特效
                if (config.effects.Count != 1)
                {
                    // The buff stage uses effect 0 and requires exactly one effect. With any other
                    // count OnStart returns without scheduling the buff, but OnUpdate still runs
                    // the rest of the combo.
                    Debug.LogError("角色" + actor.actorId + "技能2004(无双连击)必须有且只有1个特效，放好Buff粒子");
                    return;
                }
                //启动 Buff粒子生成
                ActorCombat.Effect effect = config.effects[0];
                // Spawns effect 0 after its spawnDelay. The trailing 0 reaches SpawnEffectDelay as
                // paramers[0], the effect index.
                BTimer.Instance.InvokeWithParams(effect.spawnDelay, SpawnEffectDelay, 0);
            }
        }

        /// <summary>
        /// 根据时间差生成粒子游戏物体（没有则不生成）
        /// 错开多个特效生成时间
        /// </summary>
        /// <param name="paramers"></param>
        void SpawnEffectDelay(object[] paramers)
        {
            // The timer fires later, so the actor may be gone or dead by then; in that case
            // nothing is broadcast.
            if (actor && !actor.HasDie)
            {
                // The boxed effect index given to InvokeWithParams: 0 from OnStart, and 0 or 1
                // from ExcuteNorAtk.
                int effectIndex = (int)paramers[0];
                HurtData hurtData = new HurtData()
                {
                    damage = actor.actorProperties.Atk
                };

                //绑定位置和方向、target索引列表（客户端收到会发送攻击命令到目标对象）
                BroadcastPlayOrSpawnEffect(effectIndex, actor.trans.forward, targetIds, hurtData);


                // During a normal attack, actor "1010" also broadcasts effects 3 and 4 with an
                // empty HurtData. OnClientPlayBodyEffect turns these on as trails.
                if (currSkillIndex == MyActor.pugongSkillIndex)
                {
                    switch (actor.actorId)
                    {
                      
                        case "1010":
                            BroadcastPlayOrSpawnEffect(3, actor.trans.forward, targetIds, new HurtData());
                            BroadcastPlayOrSpawnEffect(4, actor.trans.forward, targetIds, new HurtData());
                            break;
                    }
                }
            }
        }


        /// <summary>
        /// Client handler for effects played on the body. It refreshes target from the received
        /// ids, schedules the delayed hit during normal attacks, and for actor "1010" turns on
        /// effects 3 and 4 for their lifeTime.
        /// </summary>
        protected override void OnClientPlayBodyEffect(int effectIndex, Vector3 shootDirection, uint[] targetNetIds, HurtData hurtData)
        {

            targetIds = targetNetIds;
            // If none of the ids resolve to an actor, the previous target is kept.
            var targets = Actor.FindNetActorsByIds(targetIds);
            if (targets.Length > 0)
            {
                target = targets[0] as MyActor;
            }

            // This condition on effect 1 is the exact opposite of the one in ClientSpawnEffect.
            // For any given config, the hit comes either from this delayed call or from the bullet
            // there, never from both.
            if ((target)&& currSkillIndex == MyActor.pugongSkillIndex)
            {
                //注意第2个特效的粒子是SMR物体的子集（特殊处理）
                if (!config.effects[1].particle || config.effects[1].particle.transform.parent)
                {
                    //第一个特效和第二个特效之间存在延迟参数
                    if (target)
                    {
                        // target and hurtData are passed by value into the timer arguments, so the
                        // scheduled hit uses the target as it was 0.1 s earlier.
                        BTimer.Instance.InvokeWithParams(0.1f, SpawnNorAtkBodyEffectHit, target,hurtData);
                    }
                }
            }

            if (currSkillIndex == MyActor.pugongSkillIndex)
            {
                switch (actor.actorId)
                {
                    case "1010":
                        if (effectIndex == 3|| effectIndex == 4)
                        {
                            ActorCombat.Effect effect = config.effects[effectIndex];
                            // Effects 3 and 4 must carry a TrailRenderer and a child
                            // ParticleSystem. Stop1010Effect reverses both steps after lifeTime
                            // seconds.
                            effect.particle.GetComponent<TrailRenderer>().enabled = true;
                            effect.particle.GetComponentInChildren<ParticleSystem>().Play();
                            BTimer.Instance.InvokeWithParams(effect.lifeTime, Stop1010Effect, effect);
                        }
                        break;
                }
            }
        }
        /// <summary>
        /// Timer callback that reverses the start made in OnClientPlayBodyEffect. paramers[0] is
        /// the Effect that was passed to InvokeWithParams.
        /// </summary>
        void Stop1010Effect(object[] paramers)
        {
            ActorCombat.Effect effect = paramers[0] as ActorCombat.Effect;
            effect.particle.GetComponent<TrailRenderer>().enabled = false;
            effect.particle.GetComponentInChildren<ParticleSystem>().Stop();
        }


        /// <summary>
        /// Client handler for spawned effects. At the buff index it adds Buff_2004 built from the
        /// effect. In a normal attack whose effect 1 particle has no parent, it instantiates the
        /// effect as a bullet aimed at the target.
        /// </summary>
        protected override void ClientSpawnEffect(int effectIndex, Vector3 shootDirection, uint[] targetNetIds, HurtData hurtData)
        {
            if (currSkillIndex == wushuanglianjiSkillIndex)
            {
                actor.AddBuff(new Buff_2004(config.effects[effectIndex]));
            }
            else if (currSkillIndex == MyActor.pugongSkillIndex)
            {
                //注意第2个特效的粒子是SMR物体的子集（特殊处理）
                if (config.effects[1].particle && !config.effects[1].particle.transform.parent)
                {
                    SolreTor.ActorCombat.Effect effect = GetEffectByIndex(effectIndex);
                    if (effect.particle)
                    {
                        //准心（发射点）
                        Vector3 point = effect.createPoint? effect.createPoint.position : actor.HurtPos;
                        //子弹GameObject
                        GameObject go = Instantiate(effect.particle, point, Quaternion.identity) as GameObject;
                        // The spawned object is destroyed after 2 s, whether or not the bullet has
                        // reached anything.
                        Destroy(go, 2.0f);


                        //注意跨平台xy问题
                        shootDirection = actor.trans.TransformDirection(Vector3.forward);


                        targetIds = targetNetIds;
                        var targets = Actor.FindNetActorsByIds(targetNetIds);
                        if (targets.Length > 0)
                        {
                            target = targets[0] as MyActor;
                        }


                        //Simple子弹物理规则(head)
                        Bullet bullet2 = go.AddComponent<Bullet_Simple>();
                        // Bullet speed is fixed at 18, the range is MyActorProperties.atkRange,
                        // and effects[2] of the current config is passed along to the bullet.
                        bullet2.SetInfo(actor, shootDirection, target, config.effects[2],null, 18f,MyActorProperties.atkRange,hurtData);
                    }
                }
            }
        }


        /// <summary>
        /// Sends OnSkillFinish with this side's authority flag, then ends the round. The cast
        /// assumes the actor is a MyActor.
        /// </summary>
        protected override void OnFinish()
        {
            EventManager.SendEvent(EventNames.OnSkillFinish, actor.HasAuthority);
            (actor as MyActor).MyRoundEnd();
        }

        protected override void OnInterrupt()
        {

        }

        /// <summary>
        /// Advances the Flow state machine once per frame. The Buff and NorAtk stages wait until
        /// base layer 0 is in config.animName and past animFinishTime.
        /// </summary>
        protected override void OnUpdate()
        {
            AnimatorStateInfo info = actor.animator.GetCurrentAnimatorStateInfo(0);
            switch (flow) {
                case Flow.Buff:
                    // normalizedTime includes completed loops, so with animFinishTime 0.9 the
                    // stage ends 90% of the way through the first play.
                    if (info.IsName(config.animName) && info.normalizedTime > animFinishTime)
                    {
                        //闪现
                        if (haveFlashAnim())
                        {
                            originPos = actor.trans.position;//储存原位置
                            //判断是否有敌人
                            if (target)
                            {
                                shanxianPos = target.trans.position + target.trans.forward*2.5f;
                            }
                            else
                            {
                                shanxianPos = actor.trans.position + actor.trans.forward * 5f;
                            }

                            // Changed before PlayFlashEffects(config), so the config passed there
                            // belongs to MyActor.shanxianSkillIndex.
                            ChangeSkillIndexTo(MyActor.shanxianSkillIndex);
                            PlayFlashEffects(config);

                            flow = Flow.Flash;
                        }
                        else
                        {
                            ChangeSkillIndexTo(MyActor.pugongSkillIndex);
                            ExcuteNorAtk();

                            flow = Flow.NorAtk;
                        }
                    }
                    break;
                case Flow.Flash:
                    // Moves at most shanxianSpeed * deltaTime per frame. At 20 units/s and 60 fps
                    // that is about 0.33 units a frame.
                    actor.trans.position = Vector3.MoveTowards(actor.trans.position, shanxianPos, shanxianSpeed * Time.deltaTime);//闪现过去。
                    //到达位置重新攻击
                    if(Vector3.Distance(actor.trans.position,shanxianPos) <= 0.5f)
                    {
                        actor.trans.position = shanxianPos;
                        ChangeSkillIndexTo(MyActor.pugongSkillIndex);
                        ExcuteNorAtk();

                        flow = Flow.NorAtk;
                    }
                    break;
                case Flow.NorAtk:
                    if (info.IsName(config.animName) && info.normalizedTime > animFinishTime)
                    {
                        // With DeBuff_2020 present, no extra attack is made and the combo leaves
                        // after the current attack.
                        if (actor.HasBuff(typeof(DeBuff_2020)))
                        {
                            if (haveFlashAnim())
                            {
                                flow = Flow.FlashBack;
                            }
                            else
                            {
                                Finish();
                            }
                        }
                        else
                        {
                            // Example: the attack started from the Buff or Flash stage ends with
                            // times 0, so one more attack runs and times becomes 1. When that
                            // attack ends, the combo returns or finishes.
                            if (times < 1)
                            {
                                times++;
                                ExcuteNorAtk();
                            }
                            else
                            {
                                if (haveFlashAnim())
                                {
                                    flow = Flow.FlashBack;
                                }
                                else
                                {
                                    Finish();
                                }
                            }
                        }
                    }
                    break;
                case Flow.FlashBack:
                    // Returns at 0.8 × shanxianSpeed, which is 16 units/s, and finishes once
                    // within 0.5 units of originPos.
                    actor.trans.position = Vector3.MoveTowards(actor.trans.position, originPos, shanxianSpeed*0.8f * Time.deltaTime);//闪现过去。
                    //到达位置重新攻击
                    if (Vector3.Distance(actor.trans.position, originPos) <= 0.5f)
                    {
                        actor.trans.position = originPos;

                        Finish();
                    }
                    break;
            }
        }

        /// <summary>
        /// Replays the skill animation. On the authority side it schedules effects 0 and 1 of the
        /// current config, each after its own spawnDelay, and skips any effect without a particle.
        /// </summary>
        private void ExcuteNorAtk()
        {
            PlaySkillAnim(false);
            //每一次生成特效
            if (actor.HasAuthority)
            {
                SolreTor.ActorCombat.Effect effect = this.config.effects[0];
                if (effect.particle)
                {
                    BTimer.Instance.InvokeWithParams(effect.spawnDelay, SpawnEffectDelay, 0);
                }

                SolreTor.ActorCombat.Effect effect2 = this.config.effects[1];
                if (effect2.particle)
                {
                    BTimer.Instance.InvokeWithParams(effect2.spawnDelay, SpawnEffectDelay, 1);
                }
            }
        }
        /// <summary>
        /// Spawns the hit particle on the target passed in, then applies damage to that same target,
        /// even if the target field has changed since the hit was scheduled.
        /// </summary>
        private void SpawnNorAtkBodyEffectHit(object[] paramers)
        {
            if (actor && !actor.HasDie)
            {
                // The parameter order matches the InvokeWithParams call in OnClientPlayBodyEffect:
                // target first, then hurtData.
                MyActor target = (MyActor)paramers[0];
                HurtData hurtData = (HurtData)paramers[1];
                SolreTor.ActorCombat.Effect effect = GetEffectByIndex(0);
                if (effect.particle)
                {
                    //分受击者和攻击者双端，stop和destroy要同时保持考虑
                    GameObject hitEffect = Instantiate(effect.particle, target.HurtPos, Quaternion.identity);
                    // The hit particle is removed after the effect's lifeTime.
                    Destroy(hitEffect, effect.lifeTime);
                }
                target.HurtOnClient(actor, hurtData);
            }
        }

        /// <summary>
        /// True when the actor has at least 7 skill configs. The Flash and FlashBack stages run
        /// only in that case.
        /// </summary>
        private bool haveFlashAnim()
        {
            return actor.actorCombat.skillConfigs.Count >= 7;
        }

        /// <summary>
        /// Plays the first effect of the given config only when its particle has a parent. An
        /// unparented particle is logged as an error and not played. A config with no effects does
        /// nothing.
        /// </summary>
        private void PlayFlashEffects(SolreTor.ActorCombat.SkillConfig flashConfig)
        {
            if (flashConfig.effects.Count > 0)
            {
                SolreTor.ActorCombat.Effect effect1 = flashConfig.effects[0];
                if (effect1.particle)
                {
                    if (effect1.particle.transform.parent)
                    {
                        ParticleSystem ps = effect1.particle.GetComponentInChildren<ParticleSystem>();
                        if (ps)
                        {
                            ps.Play();
                        }
                        TrailRenderer tr = effect1.particle.GetComponentInChildren<TrailRenderer>();
                        if (tr)
                        {
                            tr.enabled = true;
                        }

                        //定时停止
                        BTimer.Instance.InvokeWithParams(effect1.lifeTime, StopFlashEffects,  ps, tr);
                    }
                    else
                    {
                        Debug.LogError(actor.actorId + "的闪现特效请拖到角色子集并关联");
                    }
                }
            }
        }
        /// <summary>
        /// Timer callback. paramers[0] is the ParticleSystem and paramers[1] is the TrailRenderer,
        /// and either may be null.
        /// </summary>
        void StopFlashEffects(object[] paramers)
        {
            if (paramers[0] != null)
            {
                ((ParticleSystem)paramers[0]).Stop();
            }
            if(paramers[1] != null)
            {
                ((TrailRenderer)paramers[1]).enabled = false;
            }
        }
        


    }
}

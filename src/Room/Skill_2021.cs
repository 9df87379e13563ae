/*
 * Skill 2021 runs the same stage flow as its base class. It also shows its own particle effect
 * from the start of the skill. At the YinChang callback it removes every DeBuff-type buff from the
 * first target instead of spawning a projectile. The particle object lives in the effect field
 * from OnStart until one second after that callback.
 */
using System;
using System.Collections.Generic;
using SolreTor;
using UnityEngine;
using Res;
using UI;

namespace Room {

    public class Skill_2021: Skill_ChtFlaAtkBack {//梅开二度 
        private GameObject effect;//特效

        public Skill_2021() {
            if ( ResManager.Instance.hasInit ) {
                this.properties = ResManager.Instance.GetSkillPropertiesFromTable("2021");
            }
        }

        protected override void OnStart() {
            // Loaded from Resources on every start, so each cast creates a fresh instance; the
            // callback below schedules its destruction.
            effect = GameObject.Instantiate(Resources.Load<GameObject>("Effects/BuffAndSkill/900017")) as GameObject;
            // Passing false keeps the local transform, so with localPosition zero the effect sits
            // exactly at the actor's transform origin and follows it.
            effect.transform.SetParent(this.actor.trans,false);
            effect.transform.localPosition = Vector3.zero;
            ParticleSystem particle = effect.GetComponent<ParticleSystem>();
            if ( particle ) {
                particle.Play();
            }
            // The base start runs after the effect is set up; it switches the skill index, plays
            // the YinChang animation and picks a target.
            base.OnStart();
        }

        protected override void ClientSpawnYinChangEffect(int effectIndex, Vector3 shootDirection, uint[] targetNetIds, HurtData hurtData) {
            // Destroy is delayed 1 second so the particle can keep playing briefly; if OnStart
            // never ran on this instance, effect is null and nothing is destroyed.
            if ( effect ) {
                UnityEngine.Object.Destroy(this.effect,1.0f);
            }

            this.targetIds = targetNetIds;
            Actor[] others = Actor.FindNetActorsByIds(targetNetIds);
            if ( others.Length > 0 ) {
                this.target = others[0] as MyActor;
            }
            if ( this.target ) {//移除目标身上的debuff
                //1、找出目标身上所有debuff
                List<Buff> debuffs = new List<Buff>();
                // Debuffs are collected into a separate list first, so the index loop over
                // target.buffs does not run while RemoveBuff may be changing that list.
                for ( int i = 0; i < target.buffs.Count; i++ ) {
                    Buff buff = target.buffs[i];
                    if ( buff.type == Buff.BuffType.DeBuff ) {
                        debuffs.Add(buff);
                    }
                }
                //2、调用移除函数进行移除
                foreach ( Buff deBuff in debuffs ) {
                    target.RemoveBuff(deBuff);
                }
                debuffs = null;
            }
                   
        }
    }

}

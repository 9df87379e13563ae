/*
 * Keeps a static map from event name to listener delegates, so code anywhere can register, remove
 * and fire listeners by name. A delegate added twice under one name is stored once, and SendEvent
 * calls a name's listeners in the order they were added.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
public class EventManager {
	/// <summary>
	/// Shared static state; a name's list lives until ClearEventListener or ClearAllEventListener
	/// removes it.
	/// </summary>
	static Dictionary<string,List<Delegate>> eventBuffer=new Dictionary<string, List<Delegate>>();

	public static void AddEventListener(string eventName,Delegate callback){
		if(!eventBuffer.ContainsKey(eventName)){
			eventBuffer.Add(eventName,new List<Delegate>());
		}
		List<Delegate> delegateList=eventBuffer[eventName];
		if(!delegateList.Contains(callback)){
			delegateList.Add(callback);
		}
	}

	public static void RemoveEventListener(string eventName,Delegate callback){
		if(eventBuffer.ContainsKey(eventName)){
			List<Delegate> delegateList=eventBuffer[eventName];
			if(delegateList.Contains(callback)){
				delegateList.Remove(callback);
			}
		}
	}

	public static void ClearEventListener(string eventName){
		if(eventBuffer.ContainsKey(eventName)){
			eventBuffer.Remove(eventName);
		}
	}

	public static void ClearAllEventListener(){
		eventBuffer.Clear();
	}

	public static void SendEvent(string eventName,params object[] paramers){
		if(eventBuffer.ContainsKey(eventName)){
			List<Delegate> delegateList=eventBuffer[eventName];
			for (int i = 0; i < delegateList.Count; i++) {
				Delegate callback=delegateList[i];
				// The whole params array goes in as one argument, so every listener must take a
				// single object[] parameter.
				callback.DynamicInvoke(new object[] { paramers });
				// A listener removed during the call (this one or an earlier one) shifts the list, so
				// the index steps back and the next listener is not skipped.
				if (i < delegateList.Count && delegateList[i] != callback) {
					i--;
				}
			}
		}
	}
}

/*
 * Blinks every UI Graphic among the components on its own GameObject while it is enabled, fading
 * each one in and then out in turn. OnEnable starts the loop coroutine, and OnDisable sets every
 * Graphic back to full alpha and then stops it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
public class FadeInOutCtrl : MonoBehaviour {

    public Component[] _component;

    bool _isLooping = true;

	void Awake () 
    {
	    // Collected once in Awake, so components added later are never blinked; entries that are
	    // not Graphics are skipped by the type checks.
	    _component = GetComponents<Component>();
	}
	
	void Start () 
    {

	}
	void OnEnable()
    {
        _isLooping = true;
        StartCoroutine(IEfadeinoutLoop());
    }

    void OnDisable()
    {
        _isLooping = false;
        foreach (Component comp in _component)
        {
            if (comp is UnityEngine.UI.Graphic)
            {
                (comp as Graphic).CrossFadeAlpha(1f, 0.5f, true);
            }
        }
        StopAllCoroutines();
    }

    void fadeinout()
    {
        StartCoroutine(IEfadeinoutLoop());
    }

    IEnumerator IEfadeinoutLoop()
    {
        while (_isLooping)
        {
            foreach (Component comp in _component)
            {
                if (comp is Graphic)
                {
                    (comp as Graphic).CrossFadeAlpha(1f, 0.5f, true);
                    // Each Graphic takes one second per pass, half fading to opaque and half to
                    // transparent, so with three Graphics one full pass lasts three seconds.
                    yield return new WaitForSeconds(0.5f);
                    (comp as Graphic).CrossFadeAlpha(0f, 0.5f, true);
                    yield return new WaitForSeconds(0.5f);
                }
            }
            // Without any Graphic the pass above never yields, so each pass waits a frame.
            yield return null;
        }
    }
}

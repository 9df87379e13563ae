/*
 * Shows one of two result objects with a sound, then hides it and calls the optional callback
 * after the delay of 3 given to vp_Timer.In. Pressing A, checked every frame, runs SetZheng with
 * no callback.
 */
using UnityEngine;

public class UI_sent : MonoBehaviour {

    public GameObject _zheng_obj;
    public GameObject _fan_obj;
    public AudioClip _clip;

    public void SetZheng( System.Action callback)
    {
        _zheng_obj.SetActive(true);
        SoundPlayer.Play(_clip);
        vp_Timer.In(3, () =>
        {
            Debug.LogError("硬币结束《《《《《");
            _zheng_obj.SetActive(false);
          
            if (callback != null) callback();
        });
    }

    public void SetFan(System.Action callback)
    {
        _fan_obj.SetActive(true);
        SoundPlayer.Play(_clip);
        vp_Timer.In(3, () =>
        {
            Debug.LogError("硬币结束《《《《《");
            _fan_obj.SetActive(false);
            if (callback != null) callback();
        });
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.A))
        {
            SetZheng(null);
        }
    }
}

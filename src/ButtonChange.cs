/*
 * Gives a UI element press feedback. On pointer down it scales the target Image (or this transform
 * when no Image is found) by changeScale and can swap in spriteChange. On pointer up it restores
 * the scale and sprite, plays the sound, and in OnOff mode flips isOn and shows the matching
 * sprite. When a Button sits on the same object, its enabled flag gates these events. In Normal
 * mode with listenKeyBack set, Escape fires the Button's onClick.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.EventSystems;

public class ButtonChange : MonoBehaviour,IPointerDownHandler,IPointerUpHandler {

    public enum  Type{Normal, OnOff}
    public Type type = Type.Normal;

    public bool scale = true;
    public float changeScale = 1.05f;
    public bool texture = false;
    public Image target = null;
    public Sprite spriteChange = null;
    public AudioClip sound = null;
    public bool listenKeyBack = false;  //监听back按键

    public Sprite onSprite = null;
    public Sprite offSprite = null;
    public bool isOn = false;

    private Sprite spriteDefault = null;
    private Transform trans = null;
    private Vector3 defaultScale = Vector3.zero;
    private Button button = null;


    /// <summary>
    /// Sets the state and sprite directly, with no sound or toggle. The Image is looked up here
    /// because this may run before Awake.
    /// </summary>
    public void SetIsOn(bool b) {
        isOn = b;
        if (type == Type.OnOff) {
            if (!target) target = GetComponent<Image>();
            if (target) target.sprite = isOn ? onSprite : offSprite;
        }
    }

	// Use this for initialization
	void Awake () {

        trans = transform;
        if(!target) target = GetComponent<Image>();
        // The sprite cached here is what OnUp restores after a texture swap.
        if(target) spriteDefault = target.sprite;
        button = GetComponent<Button>();

        if (type == Type.OnOff) {
            target.sprite = isOn ? onSprite : offSprite;
        }
	}
	
	// Update is called once per frame
	void Update () {
        if (type == Type.Normal && listenKeyBack && button && Input.GetKeyDown(KeyCode.Escape)) {
            if (button) button.onClick.Invoke();
        }
	}
    
    public void OnPointerDown(PointerEventData eventData) {
        if (button) {
            // With a Button present, its enabled flag decides, not this component's.
            if (!button.enabled) return;
            OnDown();
        }else{
            if (!this.enabled) return;
            OnDown();
        }
    }
    public void OnPointerUp(PointerEventData eventData) {
        if (button) {
            if (!button.enabled) return;
            OnUp();
        } else {
            if (!this.enabled) return;
            OnUp();
        }
    }



    void OnDown() {
        if (scale) {
            // Zero marks "not yet captured", so the resting scale is read once, on the first
            // press. For example, (1,1,1) with 1.05 becomes (1.05,1.05,1.05) while held.
            if (defaultScale == Vector3.zero) {
                if(target)  defaultScale = target.transform.localScale;
                else defaultScale = trans.localScale;
            }
            if (target) {
                target.transform.localScale = defaultScale * changeScale;
            } else {
                trans.localScale = defaultScale * changeScale;
            }


        }
        if (texture && target) {
            target.sprite = spriteChange;
        }
    }
    void OnUp() {
        if (scale) {
            if (target) {
                target.transform.localScale = defaultScale;
            }
            else {
                trans.localScale = defaultScale;
            }
        }
        if (texture && target) {
            target.sprite = spriteDefault;
        }
        if (sound) {
            SoundPlayer.Play(sound);
        }

        if (type == Type.OnOff) {
            // The sprite is picked from the old isOn before the flip, so it shows the new state:
            // true shows offSprite, then isOn becomes false.
            target.sprite = isOn? offSprite : onSprite;

            isOn = !isOn;
        }
    }



}

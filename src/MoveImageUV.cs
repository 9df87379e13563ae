/*
 * Scrolls a texture on this Image's material by moving its offset along one axis each frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class MoveImageUV : MonoBehaviour {

    public Direction direction;

    public string textureName;

    public float speed = 1f;

    Material mat;

    Vector2 offset;

    void Awake()
    {
        mat = GetComponent<Image>().material;
    }

 
    void Update()
    {
        switch(direction){
            case Direction.Vertical:
                offset.y+=speed*Time.deltaTime;
                // Wraps to 0 rather than subtracting 1, so any overshoot is dropped; at speed 0.5
                // one cycle takes about two seconds.
                if(offset.y>=1){
                    offset.y = 0;
                }
                break;
            // Horizontal is handled here.
            default:
                offset.x+=speed*Time.deltaTime;
                if(offset.x>=1){
                    offset.x = 0;
                }
                break;
        }
        mat.SetTextureOffset(textureName, offset);
    }

    public enum Direction
    { 
        Vertical,
        Horizontal
    }
}

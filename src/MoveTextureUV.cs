/*
 * Scrolls the renderer's main texture along one axis at speed UV units per second, and wraps the
 * offset back to 0 when it reaches 1.
 */
using UnityEngine;

public class MoveTextureUV : MonoBehaviour {
    public enum Direction
    {
        Vertical,
        Horizontal
    }

    public Direction direction;
    private Renderer render;
    private Vector2 offset;
    public float speed = 1;

	void Awake () {
        render = GetComponent<Renderer>();
	}
	
	void Update () {
        // With speed 0.5, the offset reaches 1 after 2 s and restarts at 0, dropping any excess.
        if (direction == Direction.Vertical)
        {
            offset.y += speed * Time.deltaTime;
            if (offset.y >= 1)
            {
                offset.y = 0;
            }
        }
        else
        {
            offset.x += speed * Time.deltaTime;
            if (offset.x >= 1)
            {
                offset.x = 0;
            }
        }
        render.material.mainTextureOffset = offset;
	}
}

/*
 * Shows frames per second: Update counts frames and RefreshFPS writes the count once a second,
 * then resets it.
 */
using UnityEngine;

using UnityEngine.UI;

public class FPS : MonoBehaviour {

    public static FPS instance;

    public Text text;

    int frame = 0;
    void Awake()
    {
        instance = this;
        // Starts hidden, so Start and the frame counting begin only after Show(true).
        gameObject.SetActive(false);
    }
    
    void Start()
    {
        InvokeRepeating("RefreshFPS", 1f, 1f);
    }

    void Update()
    {
        frame++;
    }

    void RefreshFPS()
    {
        text.text = "FPS:" + frame;
        frame = 0;
    }

    public void Show(bool b)
    {
        if (gameObject.activeInHierarchy != b)
        {
            gameObject.SetActive(b);
        }
    }
}

/*
 * Holds scene effects and a confirm point that other code reaches through the static instance,
 * which is set in Awake and cleared on destroy; Escape quits the application.
 */
using UnityEngine;

public class UIMain : MonoBehaviour
{
    internal static UIMain instance;

    public ParticleSystem sceneCardEff;
    public ParticleSystem actorCardEff;
    public ParticleSystem skillCardEff;
    public ParticleSystem confirmEff;
    public Transform confirmPoint;

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        instance = null;
    }

    void Start()
    {

    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
    }

}

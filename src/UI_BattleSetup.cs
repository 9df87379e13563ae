/*
 * Runs the in-battle settings panel: it shows or hides the panel, passes each slider value to the
 * SoundPlayer or MusicPlayer volume, and leaves battle by destroying the room before loading the
 * Room scene.
 */
using UnityEngine;
using Scene;

public class UI_BattleSetup : MonoBehaviour
{
    public GameObject _setup_obj;
    public UnityEngine.UI.Slider _gameMuisc;
    public UnityEngine.UI.Slider _backMuisc;

    void Awake()
    {
        // Listeners fire only when a slider changes, so the sliders' starting values are not
        // applied to volume here.
        _gameMuisc.onValueChanged.AddListener(OnGameMuiscChange);
        _backMuisc.onValueChanged.AddListener(OnBackMuiscChange);
    }

    public void OpenSetup()
    {
        _setup_obj.SetActive(true);
    }

    public void CloseSetup()
    {
        _setup_obj.SetActive(false);
    }

    public void OutBattle()
    {
        Global.Instance.DestroyRoom();
        SceneManager.Instance.LoadScene(SceneManager.SceneEnum.Room);
    }

    public void OnGameMuiscChange(float value)
    {
        SoundPlayer.Volume = value;
    }

    public void OnBackMuiscChange(float value)
    {
        MusicPlayer.Volume = value;
    }
}

/*
 * Room scene panel whose only action returns to the Lobby scene.
 */
using UnityEngine;
using Scene;

namespace UI
{
    public class PanelRoomMain : MonoBehaviour
    {
        void Start()
        {

        }

        public void BackToLobby()
        {
            SceneManager.Instance.LoadScene(SceneManager.SceneEnum.Lobby);
        }
    }
}

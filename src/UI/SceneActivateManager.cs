/*
 * Sends Escape key presses and the back button both to the Lobby scene.
 */
using UnityEngine;

namespace UI
{
    public class SceneActivateManager : MonoBehaviour
    {
        // Update is called once per frame
        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                OnBackBtnClick();
            }
        }

        public void OnBackBtnClick()
        {
            Scene.SceneManager.Instance.LoadScene(Scene.SceneManager.SceneEnum.Lobby);
        }
    }
}

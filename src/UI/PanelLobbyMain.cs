/*
 * Handles lobby mode selection. MR mode loads the room scene only when ActivateManager reports it
 * activated, show mode loads the show scene, and prize draw opens the draw panel beside this one.
 * The AR, single-player and two-player modes only show a not-available alert.
 */
using Scene;
using UnityEngine;
using Activate;

namespace UI
{
    /// <summary>
    /// 大厅视图的模式选择控制
    /// </summary>
    public class PanelLobbyMain : MonoBehaviour
    {
        /// <summary>
        /// 进入MR模式
        /// </summary>
        public void GotoMRScene()
        {
            // Without MR activation, an alert asks for an activation code and the scene is not
            // loaded.
            if (!ActivateManager.Instance.IsMRModeActived)
            {
                DialogAlert.Show(Resources.Load("Prefabs/UI/DialogAlert"), "提示", "您未激活该功能\n请使用MR眼镜激活码激活！");
                return;
            }
            SceneManager.Instance.LoadScene(SceneManager.SceneEnum.Room);
        }

        /// <summary>
        /// 进入AR模式
        /// </summary>
        public void GotoARScene()
        {
            DialogAlert.Show(Resources.Load("Prefabs/UI/DialogAlert"), "提示", "该模块尚未开通！");
        }

        /// <summary>
        /// 进入单人独玩模式
        /// </summary>
        public void GotoOneMode()
        {
            DialogAlert.Show(Resources.Load("Prefabs/UI/DialogAlert"), "提示", "该模块尚未开通！");
        }

        /// <summary>
        /// 进入双人交互模式
        /// </summary>
        public void GotoMoreMode()
        {
            DialogAlert.Show(Resources.Load("Prefabs/UI/DialogAlert"), "提示", "该模块尚未开通！");
        }

        /// <summary>
        /// 进入展示模式
        /// </summary>
        public void GotoShowMode()
        {
            SceneManager.Instance.LoadScene(SceneManager.SceneEnum.Show);
        }

        /// <summary>
        /// 进入抽奖的流程
        /// </summary>
        public void GotoPrizeDraw()
        {
            GameObject prizeDrawPanel = Instantiate<GameObject>(Resources.Load<GameObject>("Prefabs/UI/PanelPrizeDraw"));
            // Passing false keeps the prefab's layout when it is placed under the lobby's parent.
            prizeDrawPanel.transform.SetParent(transform.parent, false);
        }

    }
}

/*
 * Each handbook card holds the panel and sprite path set by PanelHandBook.CreateItems. Its click
 * handler asks the panel to open the enlarged view with the activation alert allowed.
 */
using UnityEngine;

namespace UI
{
    public class PanelHandBookItem : MonoBehaviour
    {
        internal PanelHandBook panelHandBook;
        internal string spritePath;

        /// <summary>
        /// 卡片按下
        /// </summary>
        public void OnItemClick()
        {
            panelHandBook.ShowHandBookBig(spritePath,true);
        }
    }
}

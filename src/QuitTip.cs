/*
 * Shows a quit prompt on the first call and quits the application if Show is called again while
 * the prompt is still up. The prompt is a prefab instance placed under the topmost screen-space
 * canvas. It destroys itself after two seconds, and OnDestroy clears the static flag so the next
 * Show starts over.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 退出提示
/// </summary>
public class QuitTip : MonoBehaviour
{
    /// <summary>
    /// Static, so it is shared across all instances. It is reset only in OnDestroy, which also runs
    /// when a scene unload destroys the prompt.
    /// </summary>
    private static bool isShowing = false; //标志是否显示

    /// <summary>
    /// 个人:退出
    /// </summary>
    public static void Show()
    {
        if (!isShowing)
        {
            GameObject tipView = Instantiate(Resources.Load("Prefabs/UI/QuitTip")) as GameObject;

            QuitTip qm = tipView.GetComponent<QuitTip>();

            //设置层级
            tipView.transform.SetParent(GetTopLayerParent(), false);
            
            //添加脚本
            if (!qm)
            {
                // This makes sure a component exists whose Start destroys the prompt and whose
                // OnDestroy resets the flag.
                tipView.AddComponent<QuitTip>();
            }

            isShowing = true;
        }
        else
        {
            Application.Quit();
        }
    }

    /// <summary>
    /// 获取最顶层的父物体
    /// </summary>
    static Transform GetTopLayerParent()
    {
        // World-space canvases fall in neither list and are never chosen.
        Canvas[] canvases = FindObjectsOfType<Canvas>();

        List<Canvas> overlayCanvases = new List<Canvas>();
        List<Canvas> cameraCanvases = new List<Canvas>();

        //分离两类canvas
        for (int i = 0; i < canvases.Length; i++)
        {
            var c = canvases[i];

            if (c.renderMode == RenderMode.ScreenSpaceOverlay)
            {
                overlayCanvases.Add(c);
            }
            else if (c.renderMode == RenderMode.ScreenSpaceCamera)
            {
                cameraCanvases.Add(c);
            }
        }

        Canvas topCanvas = null;

        for (int i = 0; i < overlayCanvases.Count; i++)
        {
            var c = overlayCanvases[i];
            
            // Among overlay canvases the highest sortingOrder wins. On a tie the one found first
            // is kept.
            if (!topCanvas)
            {
                topCanvas = c;
            }
            else if (c.sortingOrder > topCanvas.sortingOrder)
            {
                topCanvas = c;
            }
        }

        //如果overlay不存在再从camera找
        if (!topCanvas)
        {
            for (int i = 0; i < cameraCanvases.Count; i++)
            {
                var c = cameraCanvases[i];

                if (!topCanvas)
                {
                    topCanvas = c;
                }
                else //topCanvas已赋值
                {
                    //比较排序
                    //1:如果2个相等, 则比较平面深度, 选择深度小的
                    if (topCanvas.sortingOrder == c.sortingOrder)
                    {
                        // Among camera canvases with the same sortingOrder, the one with the
                        // smaller plane distance wins. For example, order 5 at distance 10 beats
                        // order 5 at distance 100.
                        if (c.planeDistance < topCanvas.planeDistance)
                        {
                            topCanvas = c;
                        }
                    }
                    //2:如果2个不相等,则选择当前数值更大的
                    else
                    {
                        if (c.sortingOrder > topCanvas.sortingOrder)
                        {
                            topCanvas = c;
                        }
                    }
                }
            }
        }

        return topCanvas.transform;
    }

    void Start()
    {
        // This two-second lifetime is the window in which a second Show quits the application.
        Destroy(gameObject, 2);
    }

    void OnDestroy()
    {
        isShowing = false;
    }
}

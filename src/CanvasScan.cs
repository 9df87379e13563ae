/*
 * Holds the scanner reference and passes a back press on to whichever callback the opener
 * assigned.
 */
using UnityEngine;

public class CanvasScan : MonoBehaviour
{
    public CameraQRCodeScanner cameraQRCodeScanner;
    public System.Action OnBtnBackClick;



    public void Back()
    {
        if (OnBtnBackClick != null)
        {
            OnBtnBackClick();
        }
    }
}

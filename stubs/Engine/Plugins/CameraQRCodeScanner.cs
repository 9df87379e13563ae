// Stand-in for the camera QR code scanner plug-in: the host hands it a decoded code through HandCode.
using System;
using System.Collections.Generic;
using UnityEngine;

public class CameraQRCodeScanner : MonoBehaviour
{
    static readonly List<CameraQRCodeScanner> mScanning = new List<CameraQRCodeScanner>();

    [NonSerialized] Action<string> mCallback;

    // The latest registration replaces the earlier one.
    public void RegisterScanedCallback(Action<string> callback)
    {
        mCallback = callback;
    }

    public void StartScanning()
    {
        if (!mScanning.Contains(this)) mScanning.Add(this);
    }

    public void StopScanning()
    {
        mScanning.Remove(this);
    }

    // The camera opens and scans as soon as the scanner starts.
    void Start()
    {
        StartScanning();
    }

    void OnDestroy()
    {
        StopScanning();
    }

    // Host hook (any thread): a code was read; every scanner that is scanning, active and enabled
    // gets it on the main thread at the next frame.
    public static void HandCode(string code)
    {
        EngineHost.Post(() =>
        {
            foreach (CameraQRCodeScanner s in mScanning.ToArray())
            {
                if (s && s.enabled && s.gameObject.activeInHierarchy && s.mCallback != null && mScanning.Contains(s))
                    s.mCallback(code);
            }
        });
    }
}

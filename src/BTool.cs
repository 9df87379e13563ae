using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 常用工具：版本、设备号、截屏、图片处理
/// </summary>
public static class BTool
{
    public const string AppVersionName = "1.0.0";
    public const int AppVersionCode = 1;

    private static string deviceId;
    private static Runner runner;

    /// <summary>
    /// 设备唯一标识，第一次生成后保存在本地文件
    /// </summary>
    public static string DeviceId
    {
        get
        {
            if (string.IsNullOrEmpty(deviceId))
            {
                // Kept in a file rather than PlayerPrefs, which Logout clears.
                string path = Application.persistentDataPath + "/device_id";
                if (File.Exists(path))
                {
                    deviceId = File.ReadAllText(path).Trim();
                }
                if (string.IsNullOrEmpty(deviceId))
                {
                    deviceId = System.Guid.NewGuid().ToString("N");
                    Directory.CreateDirectory(Application.persistentDataPath);
                    File.WriteAllText(path, deviceId);
                }
            }
            return deviceId;
        }
    }

    /// <summary>
    /// 屏幕在 Canvas 中的尺寸
    /// </summary>
    public static Vector2 ScreenSizeInCanvas
    {
        get
        {
            // The screen canvas is scaled by its scale factor, so canvas units are screen pixels
            // divided by that scale.
            CanvasScaler scaler = Object.FindObjectOfType<CanvasScaler>();
            float scale = scaler ? scaler.transform.localScale.x : 1;
            if (scale <= 0)
            {
                scale = 1;
            }
            return new Vector2(Screen.width / scale, Screen.height / scale);
        }
    }

    /// <summary>
    /// 缩放图片，返回新的 width x height 图片
    /// </summary>
    public static Texture2D ResizeTexture2D(Texture2D source, int width, int height)
    {
        Color[] pixels = new Color[width * height];
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                pixels[y * width + x] = source.GetPixelBilinear((x + 0.5f) / width, (y + 0.5f) / height);
            }
        }
        Texture2D result = new Texture2D(width, height);
        result.SetPixels(pixels);
        result.Apply();
        return result;
    }

    /// <summary>
    /// 保存到相册目录，文件名为当前时间
    /// </summary>
    public static void SaveToPhotoFolder(byte[] bytes)
    {
        string folder = Application.persistentDataPath + "/Photos";
        if (!Directory.Exists(folder))
        {
            Directory.CreateDirectory(folder);
        }
        File.WriteAllBytes(folder + "/" + System.DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".png", bytes);
    }

    /// <summary>
    /// 截屏，下一帧截取（调用前隐藏的界面已不在画面中），回调图片和 PNG 数据
    /// </summary>
    public static void ScreenShot(System.Action<Texture2D, byte[]> callback)
    {
        if (!runner)
        {
            GameObject o = new GameObject("BTool");
            Object.DontDestroyOnLoad(o);
            runner = o.AddComponent<Runner>();
        }
        runner.StartCoroutine(Capture(callback));
    }

    private static IEnumerator Capture(System.Action<Texture2D, byte[]> callback)
    {
        // Waits one frame, so UI hidden just before the call is left out.
        yield return null;
        Texture2D texture = new Texture2D(Screen.width, Screen.height);
        texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        texture.Apply();
        byte[] bytes = texture.EncodeToPNG();
        if (callback != null)
        {
            callback(texture, bytes);
        }
    }

    /// <summary>
    /// 跨场景常驻，用来运行截屏协程
    /// </summary>
    private class Runner : MonoBehaviour
    {
    }
}

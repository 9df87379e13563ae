/*
 * Puts photos into UI Image components and caches the sprites by file name. On a cache miss it
 * loads the PNG saved under the persistent data folder if there is one. Otherwise it downloads
 * from the URL, shrinks the image to a size limit and can save it as that PNG. The loads run as
 * coroutines on the Image's own MonoBehaviour, so a load ends if that Image's object is
 * deactivated or destroyed. Destroy disposes pending requests, clears the cache and unloads unused
 * assets.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class PhotosLoader
{
    // 用户照片文件夹的名称
    private const string userPhotoFolderName = "UserPhotos";

    /// <summary>
    /// Keyed by fileName, which is also the PNG name on disk. It is created lazily and set back to
    /// null by Destroy.
    /// </summary>
    private Dictionary<string, Photo> photos;

    private class Photo
    {
        public Sprite sprite;
        public Image image;

        public WWW wwwLocal;
        public WWW wwwRemote;
    }

    public void Destroy()
    {
        if (photos != null)
        {
            foreach (var photo in photos.Values)
            {
                if (photo.wwwLocal != null)
                {
                    photo.wwwLocal.Dispose();
                    photo.wwwLocal = null;
                }

                if (photo.wwwRemote != null)
                {
                    photo.wwwRemote.Dispose();
                    photo.wwwRemote = null;
                }

                // Whichever branch runs, the Image ends up with a null sprite.
                if (photo.image)
                {
                    Sprite s = photo.sprite;
                    photo.image.sprite = s;

                    if (s)
                    {
                        photo.image.sprite = null;
                    }
                }
            }

            photos.Clear();
            photos = null;
        }

        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// 加载并设置图片
    /// </summary>
    /// <param name="image">Image</param>
    /// <param name="url">图片URL</param>
    /// <param name="fileName">文件名</param>
    /// <param name="localSave">是否存储到本地</param>
    public void LoadAndSetPhoto(Image image, string url, string fileName, bool localSave = true)
    {
        // The size limit defaults to 128 pixels per side.
        LoadAndSetPhoto(image, url, fileName, 128, localSave);
    }

    /// <summary>
    /// 加载并设置图片
    /// </summary>
    /// <param name="image">Image</param>
    /// <param name="url">图片URL</param>
    /// <param name="fileName">文件名</param>
    /// <param name="maxSizeLimit">限制图片最大像素边长. default: 128</param>
    /// <param name="localSave">是否存储到本地</param>
    public void LoadAndSetPhoto(Image image, string url, string fileName, int maxSizeLimit, bool localSave = true)
    {
        if (photos == null)
        {
            photos = new Dictionary<string, Photo>();
        }

        // Entries are added only when a load finishes. A second call for the same name before then
        // starts another load, and the later result overwrites the entry.
        if (photos.ContainsKey(fileName))
        {
            image.sprite = photos[fileName].sprite;
        }
        else
        {
            if (IsLocalExist(fileName))
            {
                // Local files are used as they are, with no size limit applied.
                image.StartCoroutine(LoadLocalPhoto(image, fileName));
            }
            else
            {
                image.StartCoroutine(LoadServerPhoto(image, url, fileName, maxSizeLimit, localSave));
            }
        }
    }

    /// <summary>
    /// 加载本地照片
    /// </summary>
    /// <param name="image">Image</param>
    /// <param name="fileName">文件名</param>
    /// <returns></returns>
    IEnumerator LoadLocalPhoto(Image image, string fileName)
    {
        var photo = new Photo();

        photo.image = image;

        string url = "file:///" + Application.persistentDataPath + "/" + userPhotoFolderName + "/" + fileName + ".png";
        photo.wwwLocal = new WWW(url);

        yield return photo.wwwLocal;

        if (photo.wwwLocal.error != null)
        {
            Debug.LogError(string.IsNullOrEmpty(url) ? "url为空" : photo.wwwLocal.error + ": " + url);
        }
        else
        {
            var texture = photo.wwwLocal.texture;

            image.sprite = photo.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));

            photos[fileName] = photo;
        }
    }

    /// <summary>
    /// 加载服务器的照片
    /// </summary>
    /// <param name="image">Image</param>
    /// <param name="url">照片URL</param>
    /// <param name="fileName">文件名</param>
    /// <param name="maxSizeLimit">最大像素限制</param>
    /// <param name="localSave">是否保存到本地</param>
    IEnumerator LoadServerPhoto(Image image, string url, string fileName, int maxSizeLimit, bool localSave)
    {
        var photo = new Photo();

        photo.image = image;

        photo.wwwRemote = new WWW(url);

        yield return photo.wwwRemote;

        if (photo.wwwRemote.error != null)
        {
            Debug.LogError(string.IsNullOrEmpty(url) ? "url为空" : photo.wwwRemote.error + ": " + url);
        }
        else
        {
            var texture = photo.wwwRemote.texture;

            int texW = texture.width, texH = texture.height;

            //图片像素大小调整
            bool canResize = false;

            // Each side is clamped on its own, so the aspect ratio is not kept. With a limit of
            // 128, a 300x200 image becomes 128x128 and a 100x200 image becomes 100x128.
            if (texW > maxSizeLimit)
            {
                texW = maxSizeLimit;
                canResize = true;
            }

            if (texH > maxSizeLimit)
            {
                texH = maxSizeLimit;
                canResize = true;
            }

            if (canResize)
            {
                texture = BTool.ResizeTexture2D(texture, texW, texH);
            }

            //如果要保存到本地的话
            if (localSave)
            {
                // The resized texture is what gets saved, so later local loads get the reduced
                // size.
                byte[] imgData = texture.EncodeToPNG();

                if (!Directory.Exists(Application.persistentDataPath + "/" + userPhotoFolderName))
                {
                    Directory.CreateDirectory(Application.persistentDataPath + "/" + userPhotoFolderName);
                }

                File.WriteAllBytes(Application.persistentDataPath + "/" + userPhotoFolderName + "/" + fileName + ".png", imgData);
            }

            // The rect uses the clamped width and height, which match the texture whether or not
            // it was resized.
            image.sprite = photo.sprite = Sprite.Create(texture, new Rect(0, 0, texW, texH), new Vector2(0.5f, 0.5f));

            photos[fileName] = photo;
        }
    }

    bool IsLocalExist(string fileName)
    {
        return File.Exists(Application.persistentDataPath + "/" + userPhotoFolderName + "/" + fileName + ".png");
    }
}

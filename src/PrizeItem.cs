/*
 * Shows one prize cell: the name as caption and the image loaded through the shared PhotosLoader,
 * named by the URL's last path segment.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using Account;

public class PrizeItem : MonoBehaviour
{
	public Image image;
	public Text text;

	public void SetContent(PhotosLoader photosLoader, string imageUrl, string prizeName)
	{
		string[] urlItems = imageUrl.Split('/');
		string photoName = urlItems[urlItems.Length - 1];
		photosLoader.LoadAndSetPhoto(image, imageUrl, photoName, true);

		text.text = prizeName;
	}

	public void OnItemClick()
	{

	}
}

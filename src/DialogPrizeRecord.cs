/*
 * Lists the current user's prizes. Start hides the template row and requests the gift list with
 * the draw token as a bearer header, showing the wait panel meanwhile. The callback hides the
 * panel and either alerts on a network or server failure, or parses the JSON array and builds one
 * row per prize. The template becomes the first row, clones fill the rest, and the holder height
 * is then resized to fit.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using Http = Net.HttpService;

public class DialogPrizeRecord : MonoBehaviour
{
	public PrizeRecordItem itemPrefab;
    PrizeRecordItem[] items;

	void Start()
	{
		// The row stays hidden until data arrives, so a failed request or an empty list shows no
		// placeholder row.
		itemPrefab.gameObject.SetActive(false);
        ReadPrizeRecordFromServer();
    }

    void ReadPrizeRecordFromServer()
    {
        var headers = new Dictionary<string, string>();
        headers.Add("Authorization", "Bearer " + PanelPrizeDraw.Token);

        PanelWait.Show();
        Http.Get("http://www.shop.example:8028//api/users/get_my_gifts", headers, ReadPrizeRecordCallback);
    }

    void ReadPrizeRecordCallback(Http.ResultType resultType, string result)
    {
        PanelWait.Hide();
        Debug.Log("ReadPrizeRecordCallback:" + result);
        switch (resultType)
        {
            case Http.ResultType.NoNetwork:
                DialogAlert.Show(Resources.Load("Prefabs/UI/DialogAlert"), "提示", "网络连接失败!");
                break;
            case Http.ResultType.LoadFailed:
                DialogAlert.Show(Resources.Load("Prefabs/UI/DialogAlert"), "提示", "服务器错误!");
                break;
            case Http.ResultType.Success:
                JsonData prizes = JsonDb.Parse(result);
                CreateItems(prizes);
                break;
        }
	}

    void CreateItems(JsonData prizes)
    {
        // Rows are built only once; any later call with new data changes nothing.
        if (items == null)
        {
            int prizeCount = prizes.Count;
            items = new PrizeRecordItem[prizeCount];

            for (int i = 0; i < prizeCount; i++)
            {
                if (i == 0)
                {
                    // The template itself becomes row 0, so with zero prizes no clone is made and
                    // it stays hidden.
                    items[i] = itemPrefab;
                }
                else
                {
                    items[i] = Instantiate(itemPrefab.gameObject).GetComponent<PrizeRecordItem>();
                    items[i].transform.SetParent(itemPrefab.transform.parent, false);
                    items[i].transform.localScale = itemPrefab.transform.localScale;
                }
                items[i].gameObject.SetActive(true);
                items[i].name = "item_" + i;

                JsonData prize = prizes[i];

                string giftName = (string)prize["gift_name"];
                string giftCode = (string)prize["uuid"];
                // A status of 0 shows as not redeemed; any other value shows as redeemed.
                int statue = (int)prize["status"];
                string statueStr = statue == 0 ? "未兑换" : "已兑换";

                items[i].SetContent(giftName, giftCode, statueStr);
            }
            //根据记录的数量调整下父容器的高度
            RectTransform itemsHolder = itemPrefab.transform.parent as RectTransform;
            Vector2 size = itemsHolder.sizeDelta;
            // Each row gets 110 units, so 4 prizes make the holder 440 high.
            size.y = prizeCount * 110;
            itemsHolder.sizeDelta = size;
        }
    }

     public void Close()
    {
        Destroy(gameObject);
    }
}

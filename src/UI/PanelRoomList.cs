/*
 * Lists the LAN rooms found by HostBroadcast as a vertical column of RoomItem rows inside a
 * scrolling content area. In clears the rows and then starts listening, so each new host array
 * arrives in OnHostListUpdate. OnHostListUpdate stores the array and starts RefreshRoomList, but
 * only while the scene and this panel are active. The refresh reuses existing rows, clones the
 * template row for extra hosts and hides surplus rows, then positions the rows and sizes the
 * content to fit. The template row set in the inspector is the first entry of the pool and the
 * parent of every clone.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Scene;
using UnityEngine.UI;

namespace UI
{
    public class PanelRoomList : MonoBehaviour 
    {
        public RectTransform content;

        public RoomItem roomItem;

        public Transform remind;

        /// <summary>
        /// Row pool in which index i shows hostList[i]; rows are only hidden, never destroyed, so
        /// the pool only grows.
        /// </summary>
        List<RoomItem > list = new List<RoomItem>();

        HostBroadcast.Host[] hostList;

        internal void In()
        {
            this.gameObject.SetActive(true);
            // Seeds the pool with the template, so the first host reuses it instead of a clone.
            if (list.Count == 0)
            {
                list.Add(roomItem);
            }
            // An empty array first hides the rows left from an earlier visit and shows the
            // reminder until hosts arrive.
            OnHostListUpdate(new HostBroadcast.Host[0]);
            HostBroadcast.Instance.StartListen(OnHostListUpdate);
        }

        void OnHostListUpdate(HostBroadcast.Host[] hostList)
        {
            // Callbacks that arrive after the scene is gone or while the panel is hidden are
            // ignored.
            if(SceneRoom.instance && this.gameObject.activeInHierarchy)
            {
                this.hostList = hostList;
                StartCoroutine(RefreshRoomList(false));
            }
        }
        IEnumerator RefreshRoomList(bool fromCli)
        {
            // On a null or empty list with fromCli, the reminder is hidden and shaken; null stops
            // here, while an empty array goes on to hide every row.
            if (hostList == null || hostList.Length == 0)
            {
                if (fromCli)
                {
                    remind.gameObject.SetActive(false);
                    BTween.Shake(remind,5f,0.5f);
                }
                if (hostList == null)
                {
                    yield break;
                }
            }
            int count = hostList.Length;
            int listCount = list.Count;
            remind.gameObject.SetActive(count == 0);
            if (fromCli)
            {
                // Every row is switched off for 0.1 seconds before being refilled.
                for (int i = 0; i < listCount; i++)
                {
                    list[i].gameObject.SetActive(false);
                }
                yield return new WaitForSeconds(0.1f);
            }
            
            // With more hosts than rows, existing rows are refilled and new ones are added; for
            // example, 3 rows and 5 hosts fill rows 0-2 and add two clones.
            if (count > listCount)
            {
                for (int i =0;i <count;i++)
                {
                    if (i < listCount)
                    {
                        list[i].gameObject.SetActive(true);
                        list[i].SetContent(hostList[i]);
                    }
                    else
                    {
                        RoomItem item = null;
                        // Index 0 lands here only when the pool is empty, and then the template
                        // itself is used.
                        if (i == 0)
                        {
                            item = roomItem;
                        }
                        else
                        {
                            item = GameObject.Instantiate(roomItem.gameObject).GetComponent<RoomItem>();
                            // Passing false keeps the clone's local layout values instead of its
                            // world position.
                            item.transform.SetParent(roomItem.transform.parent,false);
                        }
                        item.gameObject.SetActive(true);
                        item.SetContent(hostList[i]);
                        list.Add(item);
                    }
                }
            }
            else
            {
                // Rows past the host count are hidden; for example, 4 rows and 1 host leave rows
                // 1-3 inactive.
                for (int i = 0; i < listCount; i++)
                {
                    if (i < count)
                    {
                        list[i].gameObject.SetActive(true);
                        list[i].SetContent(hostList[i]);
                    }
                    else
                    {
                        list[i].gameObject.SetActive(false);
                    }
                }
            }
            for (int i = 0; i < count; i++)
            {
                RectTransform rectTrans = list[i].transform as RectTransform;
                Vector2 pos = rectTrans.anchoredPosition;
                // Rows step down by 160 units from -90: row 0 at -90, row 1 at -250, row 2 at
                // -410.
                pos.y = -90 - i * 160;
                rectTrans.anchoredPosition = pos;
            }
            Vector2 size = content.sizeDelta;
            // The content is 162 units tall per host; for example, 3 hosts give 486, so scrolling
            // reaches every row.
            size.y = count*(162);
            content.sizeDelta = size;
        }

        internal void Out()
        {
            HostBroadcast.Instance.StopListen();
            this.gameObject.SetActive(false);
        }

        public void Back()
        {
            Out();
            SceneManager.Instance.LoadScene(SceneManager.SceneEnum.Lobby);
        }
    }
}

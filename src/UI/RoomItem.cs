/*
 * One room list row: it shows a host's icon, name and player count, and joins that host's address
 * when pressed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class RoomItem : MonoBehaviour
    {
        public Image head;
        public Text roomName;
        public Text size;

        string ip;
        /// <summary>
        /// Created on the first SetContent call and reused afterwards; destroyed along with the
        /// row.
        /// </summary>
        PhotosLoader photosLoader;

        void OnDestroy()
        {
            if (photosLoader != null)
            {
                photosLoader.Destroy();
            }
        }

        internal void SetContent(HostBroadcast.Host host)
        {
            ip = host.ip;
            if (photosLoader == null)
            {
                photosLoader = new PhotosLoader();
            }
            // Turns each xiegang back into a slash, reversing the encoding applied when the room
            // was created.
            string url = host.hostIconName.Replace("xiegang","/");
            photosLoader.LoadAndSetPhoto(head, url, host.hostName, false);
            roomName.text = host.hostName;
            size.text = host.currPlayerCount + "/" + host.maxPlayerCount;
        }

        public void Join()
        {
            SceneRoom.instance.JoinRoom(ip);
        }
    }
}

/*
 * Lets hosts announce their room on the LAN and lets players collect a list of rooms. A
 * broadcasting host sends a text-encoded Host record by UDP broadcast to one port every
 * broadcastInterval seconds. It sends from a coroutine and reads room details and player counts
 * from BUNetManager. A listening player runs a background thread that adds, refreshes or removes
 * entries in hostList. On the main thread, Update ages entries out and reports the list through
 * the StartListen callback whenever its length changes. hostList is shared by both threads and
 * locked by each.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;

public class HostBroadcast : MonoBehaviour
{
    public delegate void HostListUpdate(Host[] hostList);
    private HostListUpdate OnHostListUpdate;

    /// <summary>
    /// One room announcement as sent and received. time matters only to listeners, as the seconds
    /// left before the entry expires. active false means the room is full or no longer open.
    /// </summary>
    public class Host
    {
        public double time;
        public bool active;
        public string hostIconName;
        public string hostName;
        public string mapId;
        public string ip;
        public int currPlayerCount;
        public int maxPlayerCount;

        public string appVersion;
        public int appBuildNum;
    }

    private static HostBroadcast instance;
    public static HostBroadcast Instance
    {
        get
        {
            if (!instance)
            {
                GameObject g = new GameObject("HostBroadcast");
                DontDestroyOnLoad(g);
                instance = g.AddComponent<HostBroadcast>();
            }
            return instance;
        }
    }

    public List<Host> hostList = new List<Host>();
    /// <summary>
    /// The record this host refills and sends for each announcement.
    /// </summary>
    private Host host = new Host();

    /// <summary>
    /// Seconds between announcements. It is also scaled into the listen thread's idle sleep.
    /// </summary>
    private int broadcastInterval = 1;
    /// <summary>
    /// Seconds an entry lives without a fresh announcement. At 2 with 1 s broadcasts, one lost
    /// datagram does not drop a room.
    /// </summary>
    private float hostActiveTime = 2;

    private Socket socketBroadcast;
    private Socket socketListen;
    private int port = 47701;
    private Thread threadListen;

    private bool isBroadcasting = false;

    /// <summary>
    /// canBroadcast means this host should still announce itself as open. StartListen clears it,
    /// which turns the next announcement into an inactive one.
    /// </summary>
    private bool canBroadcast = false;
    private bool canListen = false;

    private bool canBroadcastThreadRun = false;
    private bool canListenThreadRun = false;
    /// <summary>
    /// Turns true after the listen thread completes one receive. Until then, Update starts a new
    /// listen thread each second.
    /// </summary>
    private bool listenThreadRunSuccess = false;

    /// <summary>
    /// Length of hostList at the last report, which Update compares to decide whether to report
    /// again.
    /// </summary>
    private int hostListLeng = 0;

    private static bool isEditor;

    private static string localIP;

    private static string appVersion;
    private static int appBuildNum;

    // Use this for initialization
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        Application.runInBackground = true;
        // Kept in statics so the listen thread and the coroutine can read these values.
        isEditor = Application.isEditor;

        appVersion = BTool.AppVersionName;
        appBuildNum = BTool.AppVersionCode;
    }

    void OnDestroy()
    {
        StopBroadcast();
        StopListen();
    }

    private float tryStartListenThreadTimer;
    void Update()
    {
        // The timer starts at 0, so the first retry comes on the first frame after StartListen
        // while no receive has yet succeeded.
        if (canListenThreadRun && !listenThreadRunSuccess)
        {
            tryStartListenThreadTimer -= Time.deltaTime;
            if (tryStartListenThreadTimer < 0)
            {
                tryStartListenThreadTimer = 1;
                Debug.Log(">>>>>>>>>>> Try to Listen IP");
                threadListen = new Thread(ListenThread);
                threadListen.IsBackground = true;
                threadListen.Start();
            }
        }

        if (canListen)
        {
            // The listen thread adds, refreshes and removes hosts too, so the list is touched
            // under its lock.
            lock (hostList)
            {
                // Removes at most one expired host per frame and stops there, so no index shifts
                // under the loop. Hosts after it are not aged that frame. Example: time 0.01 with
                // a 0.02 s frame gives -0.01, and the entry is removed.
                for (int i = 0; i < hostList.Count; i++)
                {
                    Host host = hostList[i];
                    host.time -= Time.deltaTime;
                    if (host.time <= 0)
                    {
                        hostList.Remove(host);
                        break;
                    }
                }

                // Only a change of length is reported. A refresh that replaces an entry, or one
                // host leaving while another joins between frames, raises no callback.
                if (hostListLeng != Instance.hostList.Count)
                {
                    hostListLeng = Instance.hostList.Count;
                    RequestHostListCallback();
                }
            }
        }
    }

    public void RequestHostListCallback()
    {
        if (OnHostListUpdate != null)
        {
            // Passes a new array, so the receiver keeps a stable list while hostList keeps
            // changing.
            OnHostListUpdate(Instance.hostList.ToArray());
        }
    }

    /// <summary>
    /// Switches to announcing: it stops list upkeep in Update and restarts the broadcast loop with
    /// fresh flags.
    /// </summary>
    public void StartBroadcast()
    {
        Debug.Log("HostListBroadcast >>>>>>>>>> StartBroadcast");
        localIP = BUNetManager.GetHostIP();

        canListen = false;

        canBroadcast = true;
        isBroadcasting = true;
        canBroadcastThreadRun = true;
        // The coroutine is started by name so it can be stopped by name. Stopping it first keeps
        // only one broadcast loop running; a stopped loop does not close its socket, so it is
        // closed here.
        StopCoroutine("BroadcastThread");
        if (socketBroadcast != null)
        {
            socketBroadcast.Close();
        }
        StartCoroutine("BroadcastThread");
    }

    public void StopBroadcast()
    {
        Debug.Log("HostListBroadcast >>>>>>>>>> StopBroadcast");
        canBroadcastThreadRun = false;

        canBroadcast = false;
        isBroadcasting = false;
        StopCoroutine("BroadcastThread");
        if (socketBroadcast != null)
        {
            socketBroadcast.Close();
            socketBroadcast = null;
        }
    }

    public void StartListen(HostListUpdate OnHostListUpdate)
    {
        Debug.Log("HostListBroadcast >>>>>>>>>> StartListen: " + OnHostListUpdate);
        // Does nothing while a listen thread is meant to run. Otherwise it clears the list, makes
        // this object's next announcement inactive, and starts the receive thread.
        if (!canListenThreadRun)
        {
            localIP = BUNetManager.GetHostIP();
            canBroadcast = false;

            this.OnHostListUpdate = OnHostListUpdate;
            hostListLeng = 0;
            hostList.Clear();
            canListen = true;
            canListenThreadRun = true;
            threadListen = new Thread(ListenThread);
            threadListen.IsBackground = true;
            threadListen.Start();
        }
    }

    public void StopListen()
    {
        Debug.Log("HostListBroadcast >>>>>>>>>> StopListen");
        canListenThreadRun = false;
        listenThreadRunSuccess = false;
        canListen = false;
        if (threadListen != null)
        {
            threadListen.Abort();
        }
        if (socketListen != null)
        {
            socketListen.Close();
            socketListen = null;
        }
    }

    /// <summary>
    /// Runs on the main thread as a coroutine, despite its name. Each pass reads live room data, so
    /// a join shows up in the next announcement.
    /// </summary>
    IEnumerator BroadcastThread()
    {
        socketBroadcast = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        IPEndPoint iep = new IPEndPoint(IPAddress.Broadcast, port);

        socketBroadcast.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
        while (canBroadcastThreadRun)
        {
            if (isBroadcasting)
            {
                int acticeConnCount = BUNetManager.Instance.ConnectionCountOnServer();
                if (canBroadcast)
                {
                    // The room is announced as joinable only below the maximum. With max 4, counts
                    // 0 to 3 give active true and 4 gives false.
                    if (acticeConnCount >= BUNetManager.Instance.currRoomMaxPlayerCount)
                    {
                        host.active = false;
                    }
                    else
                    {
                        host.active = true;
                    }
                }
                else
                {
                    // Once StartListen has cleared canBroadcast, one last inactive announcement
                    // goes out so listeners drop this room. Clearing isBroadcasting then stops all
                    // further sends while the loop keeps waiting.
                    host.active = false;
                    isBroadcasting = false;
                }
                host.hostIconName = BUNetManager.Instance.hostIconName;
                host.hostName = BUNetManager.Instance.hostName;
                host.mapId = BUNetManager.Instance.mapId;
                host.ip = localIP;
                host.currPlayerCount = acticeConnCount;
                host.maxPlayerCount = BUNetManager.Instance.currRoomMaxPlayerCount;

                host.appVersion = appVersion;
                host.appBuildNum = appBuildNum;

                string hostStr = JsonDb.Parse(host);
                byte[] buffer = Encoding.UTF8.GetBytes(hostStr);
                socketBroadcast.SendTo(buffer, iep);
                if (isEditor)
                {
                    UnityEngine.Debug.Log("Broadcast: " + hostStr);
                }
            }
            yield return new WaitForSeconds(broadcastInterval);
        }
        socketBroadcast.Close();
        yield return 0;
    }

    private void ListenThread()
    {
        if (socketListen == null)
        {
            socketListen = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        }
        // Room for the announcements of many rooms at once (each a few hundred bytes).
        socketListen.ReceiveBufferSize = 8192;
        // Binding to any address on the shared port receives every host's broadcast. A failed bind
        // or other outer error ends the thread with a log.
        IPEndPoint iepListen = new IPEndPoint(IPAddress.Any, port);
        try
        {
            socketListen.Bind(iepListen);
            EndPoint edp = iepListen;
            while (canListenThreadRun)
            {
                if (canListen)
                {
                    try
                    {
                        byte[] buffer = new byte[1024];
                        int length = socketListen.ReceiveFrom(buffer, ref edp);
                        for (int i = 0; i < length; i++)
                        {
                            string str = Encoding.UTF8.GetString(buffer, i, length);
                            // Only text that starts with a brace is parsed as a Host. Other
                            // datagrams are skipped.
                            if (str.Substring(0, 1).Equals("{"))
                            {
                                UnityEngine.Debug.Log("Receive: " + i + " : " + str);
                                Host thisHost = JsonDb.Parse<Host>(str);

                                lock (hostList)
                                {
                                    // Hosts are keyed by ip. An active announcement resets the
                                    // lifetime and replaces the stored record, an unknown ip is
                                    // added, and an inactive announcement removes the matching
                                    // entry.
                                    Host theSameIPHost = GetHostFormListByIP(thisHost.ip);

                                    if (thisHost.active)
                                    {
                                        thisHost.time = hostActiveTime;
                                        if (theSameIPHost != null)//refresh
                                        {
                                            SetHostToList(thisHost);
                                        }
                                        else
                                        {
                                            if (isEditor)//edittor模式
                                            {
                                                hostList.Add(thisHost);
                                            }
                                            else
                                            {
                                                // Outside the editor, announcements from this
                                                // machine's own localIP are not listed.
                                                if (!thisHost.ip.Equals(localIP))
                                                {
                                                    hostList.Add(thisHost);
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (theSameIPHost != null)
                                        {
                                            hostList.Remove(theSameIPHost);
                                        }
                                    }
                                }
                            }
                        }
                        // Reached after a receive that threw no exception, which ends Update's
                        // retries.
                        listenThreadRunSuccess = true;
                    }
                    catch { }
                }
                else
                {
                    // Waits 500 ms while not listening. A receive blocks until the next datagram,
                    // so every announcement is read as it comes.
                    Thread.Sleep(broadcastInterval * 500);
                }
            }
            socketListen.Close();
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.Log(">>>>>>>>>>>>>>>>>>>> ListenThread:" + ex);
        }
    }

    /// <summary>
    /// Linear search that returns the first entry with that ip, or null. Callers hold the hostList
    /// lock.
    /// </summary>
    private Host GetHostFormListByIP(string ip)
    {
        int hostCount = hostList.Count;
        for (int i = 0; i < hostCount; i++)
        {
            if (hostList[i].ip.Equals(ip))
            {
                return hostList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Replaces every entry with the same ip, so the new record with its reset time takes over.
    /// </summary>
    private void SetHostToList(Host host)
    {
        int hostCount = hostList.Count;
        for (int i = 0; i < hostCount; i++)
        {
            if (hostList[i].ip.Equals(host.ip))
            {
                hostList[i] = host;
            }
        }
    }
}

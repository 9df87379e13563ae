/*
 * Keeps an object's pose in step across the network. The client with authority sends its pose
 * through a Command after moving more than posThreshold or turning more than rotThreshold. The
 * server relays that pose by ClientRpc to every client. Clients without authority ease toward the
 * last pose they received.
 */
using UnityEngine;
using UnityEngine.Networking;

[NetworkSettings(channel = 1, sendInterval = 0.1f)]
public class SyncTransform : NetworkBehaviour
{
    private Vector3 syncPos;
    private Quaternion syncRotation;

    private Vector3 lastPos;
    private Quaternion lastRotation;

    private float lerpRate = 8;
    private float posThreshold = 0.5f;
    private float rotThreshold = 5;

    /// <summary>
    /// False until the first relayed pose arrives, so a copy without authority stays where it
    /// spawned until then.
    /// </summary>
    private bool canReceive = false;

    private Transform trans;
    void Awake()
    {
        trans = transform;
    }

    void FixedUpdate()
    {
        if (hasAuthority)
        {
            if (BUNetManager.Instance.IsConnected)
            {
                if (Vector3.Distance(trans.position, lastPos) > posThreshold || Quaternion.Angle(trans.rotation, lastRotation) > rotThreshold)
                {
                    CmdProvide(trans.position, trans.rotation);
                    lastPos = trans.position;
                    lastRotation = trans.rotation;
                }
            }
        }
        else if (canReceive)
        {
            // Closes a fixed fraction of the remaining gap each step, e.g. 8 × 0.02 = 0.16 at a
            // 0.02 s step.
            trans.position = Vector3.Lerp(trans.position, syncPos, lerpRate * Time.fixedDeltaTime);
            trans.rotation = Quaternion.Slerp(trans.rotation, syncRotation, lerpRate * Time.fixedDeltaTime);
        }
    }

    [Command]
    private void CmdProvide(Vector3 pos, Quaternion rotation)
    {
        RpcProvide(pos, rotation);
    }

    [ClientRpc]
    private void RpcProvide(Vector3 pos, Quaternion rotation)
    {
        // Also runs on the authority client, where FixedUpdate ignores these values.
        syncPos = pos;
        syncRotation = rotation;
        canReceive = true;
    }
}

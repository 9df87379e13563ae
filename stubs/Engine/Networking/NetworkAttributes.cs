// Stand-in for UNet's [Command], [ClientRpc] and [NetworkSettings]: attributes only; the weaver (stubs/Weaver) acts on
// the first two.
using System;

namespace UnityEngine.Networking
{
    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class NetworkSettingsAttribute : Attribute
    {
        public int channel;
        public float sendInterval = 0.1f;
    }
}

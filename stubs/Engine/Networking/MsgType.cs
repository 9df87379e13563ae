// Stand-in for UNet's MsgType: the built-in message ids (all below 48).
namespace UnityEngine.Networking
{
    public class MsgType
    {
        internal const short ObjectDestroy = 1;
        internal const short Rpc = 2;
        internal const short ObjectSpawn = 3;
        internal const short Command = 5;
        internal const short SyncList = 9;

        public const short Connect = 32;
        public const short Disconnect = 33;
        public const short Error = 34;

        internal const short Ready = 35;
    }
}

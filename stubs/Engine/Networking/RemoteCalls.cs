// Part of the UNet stand-in's weaver: the messages of [Command] and [ClientRpc] calls, [netId][behaviour index][method
// name][arguments], and their running on the receiving side's copy of the object. Arguments of the plain types travel
// through NetworkWriter; arrays and structs through the read and write helpers of the game's Unity.GeneratedNetworkCode,
// as the weaver's generated code passes them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Networking
{
    internal static class RemoteCalls
    {
        const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        // The behaviour and method being run for a received call, until its first step takes it.
        static NetworkBehaviour s_Behaviour;
        static string s_Name;

        /// <summary>
        /// Names the behaviour by its index among the object's NetworkBehaviours and the method by
        /// its name as a string, where UNet's generated code writes a hash of the method name with
        /// the netId and finds the behaviour through the invoker registered for that hash.
        /// </summary>
        internal static byte[] Message(NetworkBehaviour behaviour, string name, object[] args)
        {
            NetworkIdentity identity = behaviour.GetComponent<NetworkIdentity>();
            NetworkWriter writer = new NetworkWriter();
            writer.WritePackedUInt32(identity.netId.Value);
            writer.WritePackedUInt32((uint)Array.IndexOf(identity.GetComponents<NetworkBehaviour>(), behaviour));
            writer.Write(name);
            ParameterInfo[] parameters = Method(behaviour, name).GetParameters();
            for (int i = 0; i < args.Length; i++)
            {
                Write(writer, parameters[i].ParameterType, args[i], behaviour);
            }
            return writer.ToArray();
        }

        internal static bool Received(NetworkBehaviour behaviour, string name)
        {
            if (!ReferenceEquals(s_Behaviour, behaviour) || s_Name != name)
            {
                return false;
            }
            s_Behaviour = null;
            s_Name = null;
            return true;
        }

        // Runs a received call on one of these objects.
        internal static void Run(Dictionary<NetworkInstanceId, NetworkIdentity> objects, byte[] payload)
        {
            NetworkReader reader = new NetworkReader(payload);
            NetworkInstanceId netId = new NetworkInstanceId(reader.ReadPackedUInt32());
            int index = (int)reader.ReadPackedUInt32();
            string name = reader.ReadString();
            NetworkIdentity identity;
            if (!objects.TryGetValue(netId, out identity) || !identity)
            {
                Debug.Log("Call " + name + " for an object that is not here: netId " + netId);
                return;
            }
            NetworkBehaviour behaviour = identity.GetComponents<NetworkBehaviour>()[index];
            MethodInfo method = Method(behaviour, name);
            object[] args = method.GetParameters().Select(p => Read(reader, p.ParameterType, behaviour)).ToArray();
            s_Behaviour = behaviour;
            s_Name = name;
            try
            {
                method.Invoke(behaviour, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
            finally
            {
                s_Behaviour = null;
                s_Name = null;
            }
        }

        static MethodInfo Method(NetworkBehaviour behaviour, string name)
        {
            for (Type t = behaviour.GetType(); t != null; t = t.BaseType)
            {
                MethodInfo method = t.GetMethod(name, Declared);
                if (method != null)
                {
                    return method;
                }
            }
            throw new MissingMethodException(behaviour.GetType().Name, name);
        }

        static void Write(NetworkWriter writer, Type type, object value, NetworkBehaviour behaviour)
        {
            if (type.IsEnum) writer.Write(Convert.ToInt32(value));
            else if (type == typeof(int)) writer.Write((int)value);
            else if (type == typeof(uint)) writer.WritePackedUInt32((uint)value);
            else if (type == typeof(bool)) writer.Write((bool)value);
            else if (type == typeof(float)) writer.Write((float)value);
            else if (type == typeof(string)) writer.Write((string)value);
            else if (type == typeof(Vector3)) writer.Write((Vector3)value);
            else if (type == typeof(Quaternion)) writer.Write((Quaternion)value);
            else Generated(behaviour, "_Write", type, typeof(NetworkWriter), type).Invoke(null, new object[] { writer, value });
        }

        static object Read(NetworkReader reader, Type type, NetworkBehaviour behaviour)
        {
            if (type.IsEnum) return Enum.ToObject(type, reader.ReadInt32());
            if (type == typeof(int)) return reader.ReadInt32();
            if (type == typeof(uint)) return reader.ReadPackedUInt32();
            if (type == typeof(bool)) return reader.ReadBoolean();
            if (type == typeof(float)) return reader.ReadSingle();
            if (type == typeof(string)) return reader.ReadString();
            if (type == typeof(Vector3)) return reader.ReadVector3();
            if (type == typeof(Quaternion)) return reader.ReadQuaternion();
            return Generated(behaviour, "_Read", type, typeof(NetworkReader)).Invoke(null, new object[] { reader });
        }

        // The generated helper of this type: _Write...(NetworkWriter, T) or T _Read...(NetworkReader).
        static MethodInfo Generated(NetworkBehaviour behaviour, string prefix, Type type, params Type[] parameters)
        {
            Type code = behaviour.GetType().Assembly.GetType("Unity.GeneratedNetworkCode");
            MethodInfo method = code == null ? null : code.GetMethods(BindingFlags.Static | BindingFlags.Public).FirstOrDefault(m => m.Name.StartsWith(prefix)
                && (prefix == "_Write" || m.ReturnType == type) && m.GetParameters().Select(p => p.ParameterType).SequenceEqual(parameters));
            if (method == null)
            {
                throw new NotSupportedException("No generated " + prefix + " helper for " + type);
            }
            return method;
        }
    }
}

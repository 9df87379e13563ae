/*
 * Converts actor property lists, actor properties, hurt data and int, uint, string and bool arrays
 * to and from UNet NetworkWriter and NetworkReader streams. Each reader consumes fields in exactly
 * the order its matching writer emits them, so both sides must change together. Arrays and lists
 * are framed as a UInt16 count followed by that many elements, and integers travel as packed
 * UInt32 values. Writers send a null array as count zero and readers return a new empty array for
 * it, so null arrives as empty.
 */
namespace Unity
{
  using System;
  using System.Runtime.InteropServices;
  using UnityEngine;
  using UnityEngine.Networking;

  [StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
  public class GeneratedNetworkCode
  {
    
    public GeneratedNetworkCode()
    {

    }

    /// <summary>
    /// Rebuilds an existing list in place: it reads the UInt16 count written by
    /// _WriteStructPropertiesList_ActorNetwork, empties the instance, then appends one decoded item
    /// per count.
    /// </summary>
    public static void _ReadStructPropertiesList_ActorNetwork(NetworkReader reader, SolreTor.ActorNetwork.PropertiesList instance)
    {
      var count1 = reader.ReadUInt16();
      // Clearing first means incoming items replace, rather than extend, whatever the list held
      // before.
      instance.Clear();
      for (int i1 = 0; i1 < count1; i1++)
      {
        instance.AddInternal(instance.DeserializeItem(reader));
      }
    }

    public static void _WriteStructPropertiesList_ActorNetwork(NetworkWriter writer, SolreTor.ActorNetwork.PropertiesList value)
    {
      // Count is cast to ushort once and the loop runs to that same value, so the number of items
      // written always equals the count the reader will see.
      ushort count1 = (ushort)value.Count;
      writer.Write(count1);
			for (int i1 = 0; i1 < count1; i1++)
			{
				value.SerializeItem(writer, value.GetItem(i1));
			}
    }
    
    /// <summary>
    /// The field order (finger, five stat values, moveSpeed, team, hasDie) must match
    /// _WriteProperties_ActorProperties one for one; reordering either side shifts every later
    /// field.
    /// </summary>
    public static SolreTor.ActorProperties.Properties _ReadProperties_ActorProperties(NetworkReader reader)
    {
      var value = new SolreTor.ActorProperties.Properties();
      value.finger = reader.ReadString();
      // Stats travel as packed UInt32 and are cast back to int; under the default unchecked casts
      // a value such as -1 goes out as 4294967295 and comes back as -1.
      value.hpMax = (int)reader.ReadPackedUInt32();
      value.mpMax = (int)reader.ReadPackedUInt32();
      value.atk = (int)reader.ReadPackedUInt32();
      value.def = (int)reader.ReadPackedUInt32();
      value.rec = (int)reader.ReadPackedUInt32();
      // moveSpeed is the only float and is read as a raw Single, matching Write(float) on the
      // writer.
      value.moveSpeed = reader.ReadSingle();
      value.team = (int)reader.ReadPackedUInt32();
      value.hasDie = reader.ReadBoolean();
      return value;
    }

    public static void _WriteProperties_ActorProperties(NetworkWriter writer, SolreTor.ActorProperties.Properties value)
    {
      writer.Write(value.finger);
      writer.WritePackedUInt32((uint)value.hpMax);
      writer.WritePackedUInt32((uint)value.mpMax);
      writer.WritePackedUInt32((uint)value.atk);
      writer.WritePackedUInt32((uint)value.def);
      writer.WritePackedUInt32((uint)value.rec);
      writer.Write(value.moveSpeed);
      writer.WritePackedUInt32((uint)value.team);
      writer.Write(value.hasDie);
    }
    
    /// <summary>
    /// Reads the UInt16-framed array produced by any _WriteArrayInt32_None variant; for example,
    /// count 3 followed by packed 5, 0, 7 yields {5, 0, 7}.
    /// </summary>
    public static int[] _ReadArrayInt32_None(NetworkReader reader)
    {
      var count = reader.ReadUInt16();
      if (count == 0) return new int[0];
      var value = new int[count];
      for (int i=0; i < count; i++)
      {
        value[i] = (int)reader.ReadPackedUInt32();
      }
      return value;
    }

    public static void _WriteArrayInt32_None(NetworkWriter writer, int[] value)
    {
      if (value == null)
      {
        writer.Write((UInt16)0);
        return;
      }
      writer.Write((UInt16)value.Length);
      for (int i=0; i < value.Length; i++)
      {
        writer.WritePackedUInt32((uint)value[i]);
      }
    }
    
    /// <summary>
    /// Encodes exactly like _WriteArrayInt32_None; the numbered variants differ only in name.
    /// </summary>
    public static void _WriteArrayInt32_None2(NetworkWriter writer, int[] value)
    {
      if (value == null)
      {
        writer.Write((UInt16)0);
        return;
      }
      writer.Write((UInt16)value.Length);
      for (int i=0; i < value.Length; i++)
      {
        writer.WritePackedUInt32((uint)value[i]);
      }
    }
    
    /// <summary>
    /// Same framing as the int reader, but elements stay unsigned, so no sign conversion happens.
    /// </summary>
    public static uint[] _ReadArrayUInt32_None(NetworkReader reader)
    {
      var count = reader.ReadUInt16();
      if (count == 0) return new uint[0];
      var value = new uint[count];
      for (int i=0; i < count; i++)
      {
        value[i] = (uint)reader.ReadPackedUInt32();
      }
      return value;
    }
    
    public static HurtData _ReadHurtData_None(NetworkReader reader)
    {
      var value = new HurtData();
      // The type enum is read as a full four-byte Int32, not packed, to match the plain Write(int)
      // in _WriteHurtData_None.
      value.type = (HurtData.Type)reader.ReadInt32();
      value.skillNum = (int)reader.ReadPackedUInt32();
      value.damage = (int)reader.ReadPackedUInt32();
      value.penetration = (int)reader.ReadPackedUInt32();
      return value;
    }

    /// <summary>
    /// Unlike the int writers, values go to WritePackedUInt32 without a cast because they are
    /// already unsigned.
    /// </summary>
    public static void _WriteArrayUInt32_None(NetworkWriter writer, uint[] value)
    {
      if (value == null)
      {
        writer.Write((UInt16)0);
        return;
      }
      writer.Write((UInt16)value.Length);
      for (int i=0; i < value.Length; i++)
      {
        writer.WritePackedUInt32(value[i]);
      }
    }

    public static void _WriteHurtData_None(NetworkWriter writer, HurtData value)
    {
      // Writing the enum as an unpacked int keeps it in step with ReadInt32 in _ReadHurtData_None;
      // making it packed on this side alone would misalign skillNum, damage and penetration.
      writer.Write((int)value.type);
      writer.WritePackedUInt32((uint)value.skillNum);
      writer.WritePackedUInt32((uint)value.damage);
      writer.WritePackedUInt32((uint)value.penetration);
    }

    /// <summary>
    /// Produces the same bytes as _WriteArrayUInt32_None.
    /// </summary>
    public static void _WriteArrayUInt32_None2(NetworkWriter writer, uint[] value)
    {
      if (value == null)
      {
        writer.Write((UInt16)0);
        return;
      }
      writer.Write((UInt16)value.Length);
      for (int i=0; i < value.Length; i++)
      {
        writer.WritePackedUInt32(value[i]);
      }
    }
    
    /// <summary>
    /// Each element is read with ReadString in the order it was written; count 2 followed by two
    /// strings gives a two-element array.
    /// </summary>
    public static string[] _ReadArrayString_None(NetworkReader reader)
    {
      var count = reader.ReadUInt16();
      if (count == 0) return new string[0];
      var value = new string[count];
      for (int i=0; i < count; i++)
      {
        value[i] = reader.ReadString();
      }
      return value;
    }

    /// <summary>
    /// Strings are written one after another after the UInt16 count; _WriteArrayString_None2
    /// through None7 below produce the same bytes.
    /// </summary>
    public static void _WriteArrayString_None(NetworkWriter writer, string[] value)
    {
      if (value == null)
      {
        writer.Write((UInt16)0);
        return;
      }
      writer.Write((UInt16)value.Length);
      for (int i=0; i < value.Length; i++)
      {
        writer.Write(value[i]);
      }
    }

    public static void _WriteArrayString_None2(NetworkWriter writer, string[] value)
    {
      if (value == null)
      {
        writer.Write((UInt16)0);
        return;
      }
      writer.Write((UInt16)value.Length);
      for (int i=0; i < value.Length; i++)
      {
        writer.Write(value[i]);
      }
    }
    
    public static void _WriteArrayString_None3(NetworkWriter writer, string[] value)
    {
      if (value == null)
      {
        writer.Write((UInt16)0);
        return;
      }
      writer.Write((UInt16)value.Length);
      for (int i=0; i < value.Length; i++)
      {
        writer.Write(value[i]);
      }
    }
    
    public static void _WriteArrayString_None4(NetworkWriter writer, string[] value)
    {
      if (value == null)
      {
        writer.Write((UInt16)0);
        return;
      }
      writer.Write((UInt16)value.Length);
      for (int i=0; i < value.Length; i++)
      {
        writer.Write(value[i]);
      }
    }
    
    public static void _WriteArrayString_None5(NetworkWriter writer, string[] value)
    {
      if (value == null)
      {
        writer.Write((UInt16)0);
        return;
      }
      writer.Write((UInt16)value.Length);
      for (int i=0; i < value.Length; i++)
      {
        writer.Write(value[i]);
      }
    }
    
    public static void _WriteArrayString_None6(NetworkWriter writer, string[] value)
    {
      if (value == null)
      {
        writer.Write((UInt16)0);
        return;
      }
      writer.Write((UInt16)value.Length);
      for (int i=0; i < value.Length; i++)
      {
        writer.Write(value[i]);
      }
    }
    
    public static void _WriteArrayString_None7(NetworkWriter writer, string[] value)
    {
      if (value == null)
      {
        writer.Write((UInt16)0);
        return;
      }
      writer.Write((UInt16)value.Length);
      for (int i=0; i < value.Length; i++)
      {
        writer.Write(value[i]);
      }
    }
    
    /// <summary>
    /// Bool arrays use the same count prefix, with each element written by Write(bool);
    /// _WriteArrayBoolean_None2 matches it byte for byte.
    /// </summary>
    public static void _WriteArrayBoolean_None(NetworkWriter writer, bool[] value)
    {
      if (value == null)
      {
        writer.Write((UInt16)0);
        return;
      }
      writer.Write((UInt16)value.Length);
      for (int i=0; i < value.Length; i++)
      {
        writer.Write(value[i]);
      }
    }
    
    /// <summary>
    /// Same encoding as _WriteArrayInt32_None, read back by _ReadArrayInt32_None.
    /// </summary>
    public static void _WriteArrayInt32_None3(NetworkWriter writer, int[] value)
    {
      if (value == null)
      {
        writer.Write((UInt16)0);
        return;
      }
      writer.Write((UInt16)value.Length);
      for (int i=0; i < value.Length; i++)
      {
        writer.WritePackedUInt32((uint)value[i]);
      }
    }
    
    public static void _WriteArrayBoolean_None2(NetworkWriter writer, bool[] value)
    {
      if (value == null)
      {
        writer.Write((UInt16)0);
        return;
      }
      writer.Write((UInt16)value.Length);
      for (int i=0; i < value.Length; i++)
      {
        writer.Write(value[i]);
      }
    }
    
    /// <summary>
    /// Reads what either bool writer emits, one ReadBoolean per counted element.
    /// </summary>
    public static bool[] _ReadArrayBoolean_None(NetworkReader reader)
    {
      var count = reader.ReadUInt16();
      if (count == 0) return new bool[0];
      var value = new bool[count];
      for (int i=0; i < count; i++)
      {
        value[i] = reader.ReadBoolean();
      }
      return value;
    }
  }
}

/*
 * Serializes Color32 arrays, string arrays and UserInfo values for UnityEngine.Networking
 * messages; each array goes out as a UInt16 count followed by its elements, and each Read method
 * must consume fields in the same order its Write counterpart emits them.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using System.Runtime.InteropServices;

namespace Unity
{
	[StructLayout (LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class GeneratedNetworkCode {
		public GeneratedNetworkCode()
		{
		}
		
		public static void _WriteArrayColor32_None(UnityEngine.Networking.NetworkWriter writer, UnityEngine.Color32[] value)
		{
			// Null writes a count of 0, which the reader turns into an empty array, so null does
			// not survive a round trip.
			if (value == null)
			{
				writer.Write((UInt16)0);
				return;
			}
			UInt16 count = (UInt16)value.Length;
			writer.Write(count);
			for (UInt16 i = 0; i < value.Length; ++i)
			{
				writer.Write(value[i]);
			}
		}
		
		public static UnityEngine.Color32[] _ReadArrayColor32_None(UnityEngine.Networking.NetworkReader reader)
		{
			int count = reader.ReadUInt16();
			// A count of 0 yields a new empty array rather than null.
			if (count == 0)
			{
				return new UnityEngine.Color32[0];
			}
			UnityEngine.Color32[] result = new UnityEngine.Color32[count];
			for (int i = 0; i < count; ++i)
			{
				result[i] = reader.ReadColor32();
			}
			return result;
		}
		
		public static void _WriteArrayString_None(UnityEngine.Networking.NetworkWriter writer, System.String[] value)
		{
			if (value == null)
			{
				writer.Write((UInt16)0);
				return;
			}
			UInt16 count = (UInt16)value.Length;
			writer.Write(count);
			for (UInt16 i = 0; i < value.Length; ++i)
			{
				writer.Write(value[i]);
			}
		}
		
		/// <summary>
		/// Field order is Name, Avatar with its length, CompletedWorks, staticId, then roomId;
		/// _ReadUserInfo_None reads them back in exactly this order, so both must change together.
		/// </summary>
		public static void _WriteUserInfo_None(UnityEngine.Networking.NetworkWriter writer, UserInfo value)
		{
			writer.Write(value.Name);
			writer.WriteBytesFull(value.Avatar);
			_WriteArrayString_None(writer, value.CompletedWorks);
			writer.Write(value.staticId);
			// Packed encoding uses fewer bytes for small ids; the signed roomId is cast to
			// unsigned here and back to Int32 on read.
			writer.WritePackedUInt32((UInt32)value.roomId);
		}
		
		public static System.String[] _ReadArrayString_None(UnityEngine.Networking.NetworkReader reader)
		{
			int count = reader.ReadUInt16();
			if (count == 0)
			{
				return new System.String[0];
			}
			System.String[] result = new System.String[count];
			for (int i = 0; i < count; ++i)
			{
				result[i] = reader.ReadString();
			}
			return result;
		}
		
		public static UserInfo _ReadUserInfo_None(UnityEngine.Networking.NetworkReader reader)
		{
			UserInfo result = new UserInfo();
			result.Name = reader.ReadString();
			// ReadBytesAndSize pairs with WriteBytesFull, reading the length prefix and then the
			// bytes.
			result.Avatar = reader.ReadBytesAndSize();
			result.CompletedWorks = _ReadArrayString_None(reader);
			result.staticId = reader.ReadString();
			result.roomId = (Int32)reader.ReadPackedUInt32();
			return result;
		}
		
		public static void _WriteArrayUserInfo_None(UnityEngine.Networking.NetworkWriter writer, UserInfo[] value)
		{
			if (value == null)
			{
				writer.Write((UInt16)0);
				return;
			}
			UInt16 count = (UInt16)value.Length;
			writer.Write(count);
			for (UInt16 i = 0; i < value.Length; ++i)
			{
				_WriteUserInfo_None(writer, value[i]);
			}
		}
		
		public static UserInfo[] _ReadArrayUserInfo_None(UnityEngine.Networking.NetworkReader reader)
		{
			int count = reader.ReadUInt16();
			if (count == 0)
			{
				return new UserInfo[0];
			}
			UserInfo[] result = new UserInfo[count];
			for (int i = 0; i < count; ++i)
			{
				// Each element is read with _ReadUserInfo_None, matching the per-element writes in
				// _WriteArrayUserInfo_None.
				result[i] = _ReadUserInfo_None(reader);
			}
			return result;
		}
	}
}

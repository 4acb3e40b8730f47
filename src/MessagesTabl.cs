/*
 * Defines the messages exchanged between host and clients over Unity's legacy networking. Each
 * message overrides Serialize and Deserialize, and both sides must read the same fields, in the
 * same order and types, that were written. Arrays and UserInfo go through Unity's generated
 * network readers and writers.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

[Serializable]
public class EmptyMessage : MessageBase {}

[Serializable]
public class HostInfoMessage : MessageBase
{
	public string roomName;

	public override void Serialize(NetworkWriter writer)
	{
		writer.Write(roomName);
	}

	public override void Deserialize(NetworkReader reader)
	{
		roomName = reader.ReadString();
	}
}

[Serializable]
public partial class PixelColorMessage : MessageBase
{
	public bool isLasso;
	public bool isBomb;
    public int senderId;

	/// <summary>
	/// The order here must match Deserialize exactly: position, color, the two flags, then
	/// senderId.
	/// </summary>
	public override void Serialize(NetworkWriter writer)
	{
		writer.Write(pos);
		writer.Write(color);
		writer.Write(isLasso);
		writer.Write(isBomb);
        // senderId is cast to uint for packed encoding, so small non-negative ids, such as the
        // host's 0, take a single byte.
        writer.WritePackedUInt32((uint)senderId);
	}

	public override void Deserialize(NetworkReader reader)
	{
		pos = reader.ReadVector2();
		color = reader.ReadColor();
		isLasso = reader.ReadBoolean();
		isBomb = reader.ReadBoolean();
        senderId = (int)reader.ReadPackedUInt32();
	}
}

[Serializable]
public partial class ImageProgressMessage : MessageBase
{
	public override void Serialize(NetworkWriter writer)
	{
		Unity.GeneratedNetworkCode._WriteArrayColor32_None(writer, colors);
	}

	public override void Deserialize(NetworkReader reader)
	{
		colors = Unity.GeneratedNetworkCode._ReadArrayColor32_None(reader);
	}
}

[Serializable]
public class UserInfoMessage : MessageBase
{
	public UserInfo userInfo;

	public override void Serialize(NetworkWriter writer)
	{
		Unity.GeneratedNetworkCode._WriteUserInfo_None(writer, userInfo);
	}

	public override void Deserialize(NetworkReader reader)
	{
		userInfo = Unity.GeneratedNetworkCode._ReadUserInfo_None(reader);
	}
}

[Serializable]
public class UsersInfoMessage : MessageBase
{
	public UserInfo[] usersInfo;

	public override void Serialize(NetworkWriter writer)
	{
		Unity.GeneratedNetworkCode._WriteArrayUserInfo_None(writer, usersInfo);
	}

	public override void Deserialize(NetworkReader reader)
	{
		usersInfo = Unity.GeneratedNetworkCode._ReadArrayUserInfo_None(reader);
	}
}

[Serializable]
public class UserInfo
{
	public string Name;
	public byte[] Avatar;
	public string[] CompletedWorks;
    public string staticId;
    /// <summary>
    /// Assigned by the host the first time it sees this staticId, starting from 1.
    /// </summary>
    public int roomId;
}

/*
 * Checks that the game's network messages keep their fields when written and read back. One test
 * sends them through a server and client on the local machine: the server answers a user info with
 * a users list and an image progress. Travel round-trips one message through a NetworkWriter and
 * NetworkReader without any connection. The other tests cover null fields and an avatar over 65535
 * bytes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

public class NetworkTests : GameTest
{
    private static T Travel<T>(MessageBase message) where T : MessageBase, new()
    {
        // Travel puts the written bytes in a NetworkMessage's reader, so ReadMessage deserializes
        // them as the receiving side would.
        var writer = new NetworkWriter();
        message.Serialize(writer);
        return new NetworkMessage { reader = new NetworkReader(writer.ToArray()) }.ReadMessage<T>();
    }

    [Fact]
    public void MessagesTabl_TravelBetweenServerAndClient()
    {
        var got = new List<MessageBase>();
        NetworkServer.Listen(7777);
        NetworkServer.RegisterHandler(202, m => got.Add(m.ReadMessage<PixelColorMessage>()));
        NetworkServer.RegisterHandler(206, m =>
        {
            UserInfo user = m.ReadMessage<UserInfoMessage>().userInfo;
            m.conn.Send(207, new UsersInfoMessage { usersInfo = new[] { user } });
            m.conn.Send(205, new ImageProgressMessage { colors = new[] { new Color32(1, 2, 3, 4), new Color32(250, 0, 9, 255) } });
        });
        var client = new NetworkClient();
        client.RegisterHandler(207, m => got.Add(m.ReadMessage<UsersInfoMessage>()));
        client.RegisterHandler(205, m => got.Add(m.ReadMessage<ImageProgressMessage>()));
        client.Connect("localhost", 7777);
        Assert.True(EngineLoop.RunUntil(() => client.isConnected, 5));

        client.Send(202, new PixelColorMessage { pos = new Vector2(12, 34), color = new Color(1, 0.5f, 0.25f, 1), isBomb = true, senderId = 3000 });
        client.Send(206, new UserInfoMessage { userInfo = new UserInfo { Name = "Анна", Avatar = new byte[] { 7, 8 }, CompletedWorks = new[] { "p1", "p2" }, staticId = "s1", roomId = -1 } });
        // Three messages: the pixel at the server, then the users list and the progress the server
        // sends back, in that order.
        Assert.True(EngineLoop.RunUntil(() => got.Count == 3, 10));

        var pixel = (PixelColorMessage)got[0];
        // isLasso is never set, so it must arrive false; the tuple compares all five fields at
        // once.
        Assert.Equal((new Vector2(12, 34), new Color(1, 0.5f, 0.25f, 1), false, true, 3000), (pixel.pos, pixel.color, pixel.isLasso, pixel.isBomb, pixel.senderId));
        UserInfo back = ((UsersInfoMessage)got[1]).usersInfo[0];
        Assert.Equal(("Анна", "s1", -1), (back.Name, back.staticId, back.roomId));
        Assert.Equal(new byte[] { 7, 8 }, back.Avatar);
        Assert.Equal(new[] { "p1", "p2" }, back.CompletedWorks);
        Assert.Equal(new[] { new Color32(1, 2, 3, 4), new Color32(250, 0, 9, 255) }, ((ImageProgressMessage)got[2]).colors);
    }

    [Fact]
    public void UserInfo_NullsTravelAsEmpty()
    {
        // A UserInfo with nothing set: the strings and the works list arrive empty, while Avatar
        // stays null.
        UserInfo back = Travel<UserInfoMessage>(new UserInfoMessage { userInfo = new UserInfo() }).userInfo;
        Assert.Equal("", back.Name);
        Assert.Equal("", back.staticId);
        Assert.Empty(back.CompletedWorks);
        Assert.Null(back.Avatar);
        Assert.Empty(Travel<ImageProgressMessage>(new ImageProgressMessage()).colors);
    }

    [Fact]
    public void UserInfo_AvatarOver65535Bytes_IsDroppedAndTheReaderFallsOutOfStep()
    {
        var message = new UserInfoMessage { userInfo = new UserInfo { Name = "a", Avatar = new byte[65536], staticId = "s1" } };
        // With 65536 avatar bytes, the test expects one logged error while writing and an
        // IndexOutOfRangeException while reading.
        Assert.Throws<IndexOutOfRangeException>(() => Travel<UserInfoMessage>(message));
        Assert.Single(Debug.Errors);
    }
}

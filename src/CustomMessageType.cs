/// <summary>
/// Network message type codes as consecutive shorts from 200 to 210, each distinct, for host info,
/// pixel setting, image progress, user data, background state and a user leaving.
/// </summary>
public static class CustomMessageType
{
	public const short RequestHostInfo = 200;

	public const short ResponseHostInfo = 201;

	public const short SetPixel = 202;

	public const short HostMoveInBackground = 203;

	public const short ImageProgressRequest = 204;

	public const short ImageProgressResponse = 205;

	public const short UserInfoData = 206;

	public const short UsersInfoData = 207;

	public const short HostInBackground = 208;

	public const short HostFromBackground = 209;

	public const short UserLeftGame = 210;
}

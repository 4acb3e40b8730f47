/// <summary>
/// Network contract with a settable connection flag, a progress request and disconnect.
/// </summary>
public interface INetworker
{
	bool IsConnected { get; set; }

	void SendImageProgressRequest();

	void Disconnect();
}

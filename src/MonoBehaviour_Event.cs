// A listener of the game server: Net_ST hands it the replies to its requests on the main thread.
public interface MonoBehaviour_Event
{
	void Event(MSG_TYPE _msg_type, MSG_paser _msg);
}

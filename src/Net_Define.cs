// Enums of the game-server client (Net_ST).

// What a reply answers; every request goes on the wire under its name.
public enum MSG_TYPE
{
	SERVER_NOTFOUND,
	PUBLIC_VALUE,
	QUICK_JOIN,
	QUICK_LOGIN,
	OFF_SAVE,
	OFF_LOAD,
	PRIVATE_VAL_ADD,
	INVEN_MONEY,
	PAKAGE_DB,
	PAKAGE_BUY,
	INVEN_DB,
	INVEN_NOW,
	INVEN_BUY,
}

public enum SOCKET_STATE
{
	DISCONNECT,
	CONNECTING,
	MSGREADY,
}

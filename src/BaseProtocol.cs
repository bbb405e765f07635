using System;

// Every request and answer exchanged with the game server; the server sets Valid false for a stale session.
[Serializable]
public class BaseProtocol
{
	public bool Valid;
}

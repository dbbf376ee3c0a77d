/// <summary>
/// Declares contracts for creating sessions, checking and resetting their state, and flushing.
/// </summary>
internal interface ICryptoSource
{
	ISessionState CreateSession();
}

internal interface ISessionState
{
	bool IsReady();
	object GetValue();
	void Reset();
}

internal interface IFlushable
{
	void Flush();
}

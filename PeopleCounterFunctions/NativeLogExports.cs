/// <summary>
/// Entry point for a raw UTF-16 character pointer; it writes to the administrator log.
/// </summary>
internal class NativeLogExports
{
	internal static unsafe void WriteAdministratorLog(char* message)
	{
		// This writes through the static administrator logger in Log, so it shares that logger's
		// lock with every other writer of the administrator log.
		// The string constructor copies characters up to the first null terminator, so the message
		// must be null-terminated.
		PeopleCounterFunctions.Log.UpdateAdmLog(new string(message));
	}
}

/// <summary>
/// Entry point for a raw UTF-16 character pointer; it writes to the administrator log.
/// </summary>
internal class NativeLogExports
{
	internal static unsafe void WriteAdministratorLog(System.Char* message)
	{
		PeopleCounterFunctions.Logger logger = null;
		// This builds a fresh Logger on every call, so its lock is not shared with the static
		// loggers in Log.
		logger = new PeopleCounterFunctions.Logger(PeopleCounterFunctions.LoggerType.ADMINISTRATOR_LOG);
		// The string constructor copies characters up to the first null terminator, so the message
		// must be null-terminated.
		logger.UpdateLog(new System.String(message));
	}
}

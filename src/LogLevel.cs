#if UNITY_EDITOR
#endif

public enum LogLevel
{
	Log = 0,
	Warning = 1,
	Error = 2,
}

/// <summary>
/// Severity that CLog writes in brackets before each log line.
/// </summary>
public enum MessageLevel {
	Debug,
	Normal,
	Warning
}

/// <summary>
/// Three notification kinds; Success is zero, so the default value.
/// </summary>
public enum TapticNotification {
	Success,
	Warning,
	Error
}

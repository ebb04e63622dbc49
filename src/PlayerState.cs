/// <summary>
/// Ordered: taps count from Wait up (state >= Wait).
/// </summary>
public enum PlayerState {
	Dead,
	Idle,
	Wait,
	Active
}

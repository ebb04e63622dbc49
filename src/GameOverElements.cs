/// <summary>
/// Game over screen element choices; None is zero, the default value.
/// </summary>
public enum GameOverElements {
	None,
	Video,
	BuyBall,
	TryBall,
	RateUs
}

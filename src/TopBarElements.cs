using System;

[Flags]
public enum TopBarElements {
	None = 0,
	Coins = 1 << 0,
	Shield = 1 << 1,
	Score = 1 << 2,
	RemoveAds = 1 << 3,
	Text = 1 << 4,
	Leaders = 1 << 5,
	Logo = 1 << 6,
	Home = 1 << 7,
	/// <summary>
	/// The bar of a run.
	/// </summary>
	AD_BUTTON = Coins | Shield | Score,
	/// <summary>
	/// The bar of the revive popup.
	/// </summary>
	Continue = Coins | Score
}

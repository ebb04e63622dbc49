/// <summary>
/// Names five bottom-bar states: main menu, game over, popup menu, continue, settings.
/// </summary>
public enum BottomBarElements {
	MainMenu,
	GameOver,
	PopupMenu,
	Continue,
	Settings
}

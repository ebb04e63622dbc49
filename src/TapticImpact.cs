/// <summary>
/// Three impact strengths, Light to Heavy; Light is the default value.
/// </summary>
public enum TapticImpact {
	Light,
	Medium,
	Heavy
}

/// <summary>
/// Four star effect kinds, Health, Rocket, Nitro and Driver, numbered 0 to 3.
/// </summary>
public enum ETypeStarEffect
{
	Health,
	Rocket,
	Nitro,
	Driver
}

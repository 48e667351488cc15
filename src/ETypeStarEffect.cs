/// <summary>
/// Three star effect kinds, Health, Rocket and Nitro, numbered 0 to 2.
/// </summary>
public enum ETypeStarEffect
{
	Health,
	Rocket,
	Nitro,
	Driver
}

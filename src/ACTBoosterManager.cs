/*
 * Switches on the indicator GameObject that matches a booster type; the three fields must be
 * assigned, and values outside the enum do nothing.
 */
using UnityEngine;

public class ACTBoosterManager : MonoBehaviour
{
	public void SetBooster(ACTBooster.eTypeBooster type)
	{
		switch (type)
		{
		case ACTBooster.eTypeBooster.Rockets:
			this.RocketBooster.SetActive(true);
			break;
		case ACTBooster.eTypeBooster.Health:
			this.HealthBooster.SetActive(true);
			break;
		case ACTBooster.eTypeBooster.Benzine:
			this.FuelBooster.SetActive(true);
			break;
		default:
			return;
		}
	}

	public GameObject HealthBooster;

	public GameObject RocketBooster;

	public GameObject FuelBooster;
}

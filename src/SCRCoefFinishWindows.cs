/*
 * Asset holding three finish-window coefficients and a combo-kill reward that defaults to 10.
 */
using UnityEngine;

public class SCRCoefFinishWindows : ScriptableObject
{
	public float coefRocketWin;
	public float coefHealthWin;
	public float coefFuelWin;
	public float rewardForComboKill = 10;
}

/*
 * Yield instruction that waits while the game is paused (Time.timeScale is 0).
 */
using System.Collections;
using UnityEngine;

public class WaitForEndZeroTimeScale : IEnumerator
{
	public object Current { get { return null; } }

	public bool MoveNext()
	{
		return Time.timeScale == 0;
	}

	public void Reset()
	{
	}
}

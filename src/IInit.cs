/*
 * Single-method contract for objects that are set up through an explicit Initialize call.
 */
using UnityEngine;

public interface IInit {

	/// <summary>
	/// Initialize this instance.
	/// </summary>
	void Initialize();
}

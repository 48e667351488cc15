/*
 * On Start, installs a static GenerationEventInPool handler that simply calls Generate on each
 * event it receives.
 */
using UnityEngine;

public class rwqrwqr : MonoBehaviour 
{
	void Start () 
	{
		GenerationEventInPool.GenerateDelegate = new System.Action<GenerationEventInPool>(Generate);
	}
	
	private void Generate(GenerationEventInPool obj)
	{
		obj.Generate();
	}
	
	void Update () 
	{
	
	}
}

/*
 * Only in play mode, passes a fixed six-number array through Helpers.EncodeScore and then back
 * through Helpers.Decode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class gdfgdfgd : MonoBehaviour 
{
	void Start()
	{
		if(!Application.isPlaying)
			return;
		
		int _code = Helpers.EncodeScore(new int[]{80,3,2,1,0,2});
		int[] _result = Helpers.Decode(_code);
	}
	
	void Update () 
	{
	}
}

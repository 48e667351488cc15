/*
 * Holds two loops that each turn the same enum value into text 10,000 times, one through ToString
 * and one through StringValue, so their timings can be compared.
 */
using UnityEngine;

public class TestScriptCanvas : MonoBehaviour 
{
	public bool strs;
	
	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}

    public enum STR
    {
        one,
        two,
        three,
        four,
        five,
        six,
        seven,
        eight,
        nine,
        ten
    }

    private void CheckDefault()
    {
        for (int i = 0; i < 10000; ++i)
        {
            STR.three.ToString();
        }
    }

    private void CheckOther()
    {
        for (int i = 0; i < 10000; ++i)
        {
            STR.three.StringValue();
        }
    }
}

/*
 * Lazily loaded singleton asset holding the Android and iOS links and an Android more-games link.
 */
using UnityEngine;

public class SCRLinkSettings : ScriptableObject
{
	private static SCRLinkSettings _instance;
	
	public string androidLink = string.Empty;
	public string iosLink = string.Empty;
	public string androidMoreGames = string.Empty;

	public static SCRLinkSettings Instance
	{
		get 
			{ 
				// Loaded from Resources on first access; if the asset is missing or of another
				// type, the cast gives null and the load is tried again on the next access.
				if(_instance == null)
					{
						_instance = Resources.Load("Config/CNFLinkSettings") as SCRLinkSettings;
					}
				return _instance; 
			}
	}
}

/*
 * Asset pairing one sprite with an ordered array of dialogue steps.
 */
using UnityEngine;

public class SCRDialogueBase : ScriptableObject
{
	public Sprite MainTexture;
	[TextArea (1, 4)]
	public string[] stepsDialogue;
}

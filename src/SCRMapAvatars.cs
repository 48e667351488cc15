/*
 * Maps an integer index to a texture: FindTexture returns the texture of the first array entry
 * whose indexGunter matches, or null when none does.
 */
using UnityEngine;
using System;

[Serializable]
public class TextureAvatars
{
	public int indexGunter;
	public Texture2D TextureGunter;
}

[Serializable]
public class SCRMapAvatars : ScriptableObject
{
	/// <summary>
	/// Every slot must be non-null, since the search reads indexGunter on each entry it visits.
	/// </summary>
	public TextureAvatars[] ArrAvatars = new TextureAvatars[2];

	public Texture2D FindTexture(int index)
	{
		TextureAvatars f = Array.Find(ArrAvatars, delegate(TextureAvatars w) {
			return w.indexGunter == index;
			});
		
		if(f != null)
			return f.TextureGunter;

			return null;
	}
}

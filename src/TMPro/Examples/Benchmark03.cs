/*
 * Start spawns NumberOfNPC text objects, all at the world origin and each showing a yellow "@" at
 * size 96. Its result is a scene for comparing the render cost of the two text components.
 */
using UnityEngine;

namespace TMPro.Examples {
	public class Benchmark03 : MonoBehaviour
	{
		public int SpawnType;
		public int NumberOfNPC = 12;
		public Font TheFont;

		void Awake()
		{			
		}


		// Use this for initialization
		void Start()
		{
		    for (int i = 0; i < NumberOfNPC; i++)
		    {
		        // SpawnType 0 builds TextMeshPro objects; any other value builds TextMesh objects,
		        // which need TheFont assigned.
		        if (SpawnType == 0)
		        {
		            GameObject go = new GameObject();
		            go.transform.position = new Vector3(0, 0, 0);
		            TextMeshPro text = go.AddComponent<TextMeshPro>();
		            text.alignment = TextAlignmentOptions.Center;
		            text.fontSize = 96;
		            text.text = "@";
		            text.color = new Color32(255, 255, 0, 255);
		        }
		        else
		        {
		            GameObject go = new GameObject();
		            go.transform.position = new Vector3(0, 0, 0);
		            TextMesh text = go.AddComponent<TextMesh>();
		            // TextMesh draws through its renderer's material, so the font's material is
		            // set there as well as the font itself.
		            text.GetComponent<Renderer>().sharedMaterial = TheFont.material;
		            text.font = TheFont;
		            text.anchor = TextAnchor.MiddleCenter;
		            text.fontSize = 96;
		            text.color = new Color32(255, 255, 0, 255);
		            text.text = "@";
		        }
		    }
		}
	}
}

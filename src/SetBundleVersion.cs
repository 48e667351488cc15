/*
 * At start, writes "Version <app version>(<suffix>)" into the Text on this object. The suffix is
 * the last '-'-separated part of the analytics bundle version.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class SetBundleVersion : MonoBehaviour {
	private void Start () {
		// "1.0-beta-7" yields 7; a bundle version with no '-' is shown whole, since Split then
		// returns one element.
		GetComponent<Text> ().text = string.Format ("Version {0}({1})", Application.version,
			GoogleAnalyticsV4.getInstance ().bundleVersion.Split (new char[]{ '-' })[GoogleAnalyticsV4.getInstance ().bundleVersion.Split (new char[]{ '-' }).Length - 1]);
	}
}

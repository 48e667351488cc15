// The window that thanks the player for the first Facebook connection (GUISplashScreenTap shows it).
using UnityEngine;

public class FBWindowNice : MonoBehaviour
{
}

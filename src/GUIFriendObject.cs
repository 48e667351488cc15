/*
 * Fills one friend entry with its avatar texture, name and four stat texts. It shows only the car
 * object whose index equals car and hides every other one, so a car value outside the array's
 * range hides them all.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIFriendObject : MonoBehaviour
{

	[Header("Info Player")]
	public RawImage avatarImage;
	public Text playerName;

	[Header("Stats")]
	public GameObject[] cars;
	public Text damageText;
	public Text armorText;
	public Text speedText;
	public Text fuelText;

	[Header("Play Button")]
	public Button playButton;

	[Header("Other")]
	public GameObject selector;

	public void Init(Texture avatar, string name, int car, int damage, int armor, int speed, int fuel)
	{
		avatarImage.texture = avatar;
		playerName.text = name;
		damageText.text = damage.ToString();
		armorText.text = armor.ToString();
		speedText.text = speed.ToString();
		fuelText.text = fuel.ToString();

		for (int i = 0; i < cars.Length; i++)
		{
			if (i == car)
			{
				cars[i].SetActive(true);
			}
			else
			{
				cars[i].SetActive(false);
			}
		}
	}
}

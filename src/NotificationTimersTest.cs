/*
 * Connects a UI button to one notification test chosen by type. The options are: schedule a test
 * notification after timer, cancel all notifications, or force the second megapack active with a
 * close time seven minutes ahead and then schedule megapack notifications. counter500 has no case
 * in the switch, so no listener is added for it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NotificationTimersTest : MonoBehaviour
{
	public enum EtypeNotification {time,cancel,minut5,counter500}
	public Button button;
	public float timer; 
	public EtypeNotification type;

	public void Start()
	{
		// Falls back to a Button on the same GameObject when none is assigned in the Inspector.
		if (button == null) 
		{
			button = GetComponent<Button>();
		}

		switch (type) 
		{
		    case EtypeNotification.time:
			{
				button.onClick.AddListener(() => NotificationWrapper.Instance.TestNotification(this.timer));
				break;
			}
		    case EtypeNotification.cancel: 
			{
				button.onClick.AddListener(() => NotificationWrapper.Instance.CancelAllNotifications());
				break;
			}
		    case EtypeNotification.minut5: 
			{
				try
				{
				// The try covers only registering the listener; the lambda body runs later, on
				// click, outside this try.
				button.onClick.AddListener(() => {

					// Rebuilds the list with three false entries when it is missing or shorter
					// than three, so index 1 below is in range; any existing values are discarded.
					if (ProgressCokies.progressGame.ActiveMegapacks == null || ProgressCokies.progressGame.ActiveMegapacks.Count<3)
					{
							ProgressCokies.progressGame.ActiveMegapacks = new List<bool>();
							for (int i = 0; i < 3; i++)
							{
								ProgressCokies.progressGame.ActiveMegapacks.Add(false);
							}
					}

					// Same rule as above: three entries set to the current UTC time, so index 1
					// can be written.
					if (ProgressCokies.progressGame.TimeCloseMegaPack == null || ProgressCokies.progressGame.TimeCloseMegaPack.Count < 3)
					{
							ProgressCokies.progressGame.TimeCloseMegaPack = new List<DateTime>();
							for (int j = 0; j < 3; j++)
							{
								ProgressCokies.progressGame.TimeCloseMegaPack.Add(DateTime.UtcNow);
							}
					}

					ProgressCokies.progressGame.ActiveMegapacks[1] = true;
					ProgressCokies.progressGame.TimeCloseMegaPack[1] = DateTime.UtcNow.AddMinutes(7);

					NotificationWrapper.Instance.SetNotificationTimeMegapacksMinut();

				});
				}
				catch(Exception e)
				{
					Debug.LogError(e.ToString());
				}
				break;
			}
		}
	}


}

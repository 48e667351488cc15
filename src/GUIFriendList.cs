using System;
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;
using System.Collections;


#if UNITY_ANDROID || UNITY_IPHONE
using Facebook.Unity;
#endif

using Lorvizo.Social;

public class GUIFriendList : MonoBehaviour
{
	public System.Action<int> playAction;

	public Button closeButton;

	public GUIFriendObject prototype;

	private Stack<GUIFriendObject> cachedObjects = new Stack<GUIFriendObject>();
	private Stack<GUIFriendObject> currentObjects = new Stack<GUIFriendObject>();

	private void Start()
	{
	}

	private void OnClose()
	{
		this.gameObject.SetActive(false);
	}

	public GUIFriendObject[] FriendToArray
	{
		get
		{
			var array = new List<GUIFriendObject>(currentObjects.ToArray());
			array.Reverse();
			return array.ToArray();
		}
	}

	public void Init()
	{

		var ps = prototype.transform.parent.GetComponent<RectTransform>();

		int index = 0;

		
		for (int i = 0; i < FBLeaderboard.users.Count; i++)
		{
			var friend = FBLeaderboard.users[i];

			if (friend == FBLeaderboard.CurrentUser)
			{
				continue;
			}
			GUIFriendObject obj = null;
			if (cachedObjects.Count > 0)
			{
				obj = cachedObjects.Pop();
			}

			if (obj == null)
			{
				obj = Instantiate(prototype, prototype.transform.parent) as GUIFriendObject;
			}

			var objScore = Helpers.Decode(friend.score);
			obj.Init(friend.image, friend.username, objScore[1], objScore[2], objScore[3], objScore[4], objScore[5]);

			index = i;
			obj.gameObject.SetActive(true);
			currentObjects.Push(obj);
		}

		for (int i = 0; i < FBLeaderboard.BotUser.Count; i++)
		{
			var friend = FBLeaderboard.BotUser[i];

			GUIFriendObject obj = null;
			if (cachedObjects.Count > 0)
			{
				obj = cachedObjects.Pop();
			}

			if (obj == null)
			{
				obj = Instantiate(prototype, prototype.transform.parent) as GUIFriendObject;
			}

			var objScore = Helpers.Decode(friend.score);
			obj.Init(friend.image, friend.username, objScore[1], objScore[2], objScore[3], objScore[4], objScore[5]);

			index++;
			obj.gameObject.SetActive(true);
			currentObjects.Push(obj);

		}

		prototype.gameObject.SetActive(false);
	}

	private void Play(int index)
	{
		if (playAction != null)
		{
			playAction(index);
		}
	}

	private void OnDisable()
	{
		while (currentObjects.Count > 0)
		{
			GUIFriendObject obj = currentObjects.Pop();
			obj.selector.SetActive(false);
			obj.gameObject.SetActive(false);
			obj.playButton.onClick.RemoveAllListeners();
			cachedObjects.Push(obj);
		}
	}
}

/*
 * Turns touches into side events: each unpaused frame it follows one finger, accumulates its drag,
 * and raises OnSwipe once per gesture past a threshold, OnTouch while it rests and OnTouch(0) on
 * release. Side is -1 left of centre, else 1.
 */
using UnityEngine;

public class InputHelper : MonoBehaviour
{
    private void Update()
	{
		// A zero time scale is treated as paused, so no state updates or events happen then.
		if (Time.timeScale == 0f)
		{
			return;
		}
		this.SetTouches();
	}

    private void SetTouches()
	{
		if (Input.touchCount > 0)
		{
			Touch lastTouch = this.LastTouch;
			this.TouchHandle(lastTouch.phase, lastTouch.deltaPosition, lastTouch.position, lastTouch.fingerId);
		}
	}

    private void TouchHandle(TouchPhase phase, Vector3 deltaP, Vector3 touchPosition, int id)
	{
		// When the tracked finger changes, its first delta is dropped so motion is not credited
		// across fingers.
		if (this.prevTouch != id)
		{
			deltaP = Vector3.zero;
		}
		switch (phase)
		{
		case TouchPhase.Began:
			this.currentPosition = Vector3.zero;
			break;
		case TouchPhase.Moved:
			this.currentPosition += deltaP;
			// Example: deltas of (40,0) then (30,0) sum to 70, which is over 62.5, so the second
			// frame fires a swipe and restarts accumulation.
			if (this.currentPosition.magnitude > 62.5f)
			{
				this.currentPosition = Vector3.zero;
				if (this.OnSwipe != null && !this.swipeConfirmed)
				{
					// Screen.width / 2 is integer division, so with width 1081 the centre is 540.
					this.OnSwipe((touchPosition.x < (float)(Screen.width / 2)) ? -1 : 1);
				}
				// Set even with no listener, so at most one swipe fires per touch until Ended
				// clears it.
				this.swipeConfirmed = true;
			}
			break;
		case TouchPhase.Stationary:
		{
			if (this.OnTouch != null)
			{
				this.OnTouch((touchPosition.x < (float)(Screen.width / 2)) ? -1 : 1);
			}
			break;
		}
		case TouchPhase.Ended:
			this.swipeConfirmed = false;
			this.currentPosition = Vector3.zero;
			if (this.OnTouch != null)
			{
				this.OnTouch(0);
			}
			break;
		}
		this.prevTouch = id;
	}

    private Touch LastTouch
	{
		get
		{
			// The last finger found in Began phase becomes tracked; if it has lifted, the touch at
			// index 0 is used instead.
			Touch result = Input.GetTouch(0);
			for (int i = 0; i < Input.touchCount; i++)
			{
				Touch touch = Input.GetTouch(i);
				if (touch.phase == TouchPhase.Began)
				{
					this.lastTouch = touch.fingerId;
				}
				if (this.lastTouch == touch.fingerId)
				{
					result = touch;
				}
			}
			return result;
		}
	}

    public delegate void TouchEvent(int dir);

	private int prevTouch;

	private bool swipeConfirmed;

	private Vector3 currentPosition;

	public Vector2 swipeDistance = Vector2.zero;

	public int swipeId = -1;

	private int lastTouch;

	public event InputHelper.TouchEvent OnTouch;

	public event InputHelper.TouchEvent OnSwipe;
}

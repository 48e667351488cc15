/*
 * Shows a dialogue pack one step at a time in a panel with a portrait and localized text, driven
 * by Animator triggers. ShowDialogPack stores the pack, shows step 0, sets the callbacks and
 * registers NextStep (or a no-op) with the back-input manager. NextStep moves to the next step,
 * fires the next-step callback and the next trigger, and ChangingText swaps the text once the
 * animator is transitioning into the "on" state; past the last step the panel closes. The
 * showNextDialog flag blocks further steps until that swap finishes. Each time the object is
 * enabled, a coroutine waits out the death state, then deactivates the panel and fires the
 * full-close callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class GUIDialogueController : MonoBehaviour
{
	#region callbacks

	private Action OnDialogueClose;
	private Action OnDialogueFullClose;
	private Action<int> OnDialogueNext;
	// The shown pack's next-step callback; the next pack's replaces it.
	private Action<int> packNext;
	[SerializeField] private Image portrait;
	[SerializeField] private Text dialogue;
	[SerializeField] private Animator animator;
	[SerializeField] private string exitKey = "CloseDialogue";
	[SerializeField] private string nextKey = "NextDialogue";
	[SerializeField] private string deathDialogue = "hudDialogueDeath";
	[SerializeField] private string dialogueOn = "hudDialogueOn";
	[SerializeField] private string dialoqueOnUp = "spawndialog2";
	private SCRDialogueBase dlgBase;

	// button next reactive
	[SerializeField] private Button nextButton;

	// show next action 
	private bool showNextDialog;

	// current dialog step 
	private int step;
	public bool isUpDialog;

	private void Start()
	{
		// The button and the back input both go through NextStep, so they share the same guard
		// against double presses.
		nextButton.onClick.AddListener(() => { NextStep(); });
	}
	#endregion

	#region external controll
	public bool InteractableNextButton
	{
		get { return nextButton.interactable; }
		set { nextButton.interactable = value; }
	}
	public void SetTriggerAnimation(string elletec)
	{
		animator.SetTrigger(elletec);
	}
	public Action<int> SetNextAction
	{
		get { return OnDialogueNext; }
		set { OnDialogueNext = (value); }
	}

	public bool ActiveNextutton
	{
		get { return nextButton.gameObject.activeSelf; }
		set { nextButton.gameObject.SetActive(value); }
	}

	public int Step
	{
		get { return step; }
	}
	#endregion

	#region dialog steps
	public void NextStep()
	{
		// Presses during a text change are ignored; the flag is cleared at the end of ChangingText
		// or in ForceClose.
		if (showNextDialog)
			return;
		showNextDialog = true;
		// step starts at 0 in ShowDialogPack. With a 3-step pack, presses move it to 1, then 2,
		// then 3, which fails the length check and closes the panel.
		step++;
		// check on last dialog step
		if (step < dlgBase.stepsDialogue.Length)
		{
			if (OnDialogueNext != null)
				OnDialogueNext(step);
			// next dialog 
			animator.SetTrigger(nextKey);
			StartCoroutine(ChangingText());
		}
		else
			ForceClose();
	}

	public void ForceClose()
	{
		if (OnDialogueClose != null)
			OnDialogueClose();
		animator.SetTrigger(exitKey);
		showNextDialog = false;
		// ShowDialogPack registers either NextStep or EmptyFunc depending on emptyEscape, so both
		// are removed here.
		MANInputBackManager.Instance.DestroyLast(NextStep);
		MANInputBackManager.Instance.DestroyLast(EmptyFunc);
	}

	// change text in dialog
	private IEnumerator ChangingText()
	{
		// The text is swapped only while layer 0 is in a transition whose next state is
		// dialogueOn; it is polled once per frame.
		while (!(animator.GetNextAnimatorStateInfo(0).IsName(dialogueOn) && animator.IsInTransition(0)))
			yield return new WaitForEndOfFrame();
		if (dlgBase.stepsDialogue.Length > step)
		{
			dialogue.text = MANLocalizationManager.Instance.GetWord(dlgBase.stepsDialogue[step]);
			// If the localization lookup gives an empty string, the raw key is shown instead.
			if (dialogue.text == string.Empty)
				dialogue.text = dlgBase.stepsDialogue[step];
		}
		// isUpDialog adds a wait for the transition into the dialoqueOnUp state and applies to one
		// step only, because it is cleared afterwards.
		if (isUpDialog)
		{
			while (!(animator.GetNextAnimatorStateInfo(0).IsName(dialoqueOnUp) && animator.IsInTransition(0)))
				yield return new WaitForEndOfFrame();
			isUpDialog = false;
		}
		yield return new WaitForEndOfFrame();
		// The next step is allowed only after the animator has left every transition.
		while ((animator.IsInTransition(0)))
			yield return new WaitForEndOfFrame();
		showNextDialog = false;
	}
	#endregion

	#region external api
	public void ShowDialogPack(SCRDialogueBase dialogue, Action callback = null, Action<int> callbackNext = null, Action fullClose = null, bool emptyEscape = false)
	{
		if (dialogue == null)
			throw new Exception("Dialogue not found");
		if (dialogue.stepsDialogue.Length == 0)
			throw new Exception("Dialogue has no dialogues");
		gameObject.SetActive(true);
		step = 0;
		this.dialogue.text = MANLocalizationManager.Instance.GetWord(dialogue.stepsDialogue[step]);
		if (this.dialogue.text == string.Empty)
			this.dialogue.text = dialogue.stepsDialogue[step];
		dlgBase = dialogue;
		portrait.sprite = dialogue.MainTexture;
		OnDialogueClose = callback;
		// The previous pack's next-step callback is removed before the new one is added, so
		// callbacks set through SetNextAction stay and pack callbacks do not pile up.
		OnDialogueNext -= packNext;
		packNext = callbackNext;
		OnDialogueNext += callbackNext;
		OnDialogueFullClose = fullClose;
		// With emptyEscape, a no-op is registered so the back input is consumed without advancing
		// the dialogue.
		if (!emptyEscape)
			MANInputBackManager.Instance.RegisterAction(NextStep);
		else
			MANInputBackManager.Instance.RegisterAction(EmptyFunc);
	}

	private void EmptyFunc()
	{
	}

	public void CloseTutorialWindow()
	{
		if (OnDialogueClose != null)
			OnDialogueClose();
		animator.SetTrigger(exitKey);
		showNextDialog = false;
		// Unlike ForceClose, only the NextStep registration is removed here.
		MANInputBackManager.Instance.DestroyLast(NextStep);
	}

	public bool Active
	{
		get { return gameObject.activeSelf; }
		set
		{
			// Turning the panel off fires the close callback and then the full-close callback.
			// Turning it on fires neither.
			if (!value)
			{
				if (OnDialogueClose != null)
					OnDialogueClose();
				if (OnDialogueFullClose != null)
					OnDialogueFullClose();
			}
			gameObject.SetActive(value);
		}
	}
	#endregion

	private void OnEnable()
	{
		StartCoroutine(Close());
	}

	private IEnumerator Close()
	{
		// Waits until layer 0 is in deathDialogue, then waits that state's length in unscaled
		// time, so it still finishes while the time scale is zero.
		while (!animator.GetCurrentAnimatorStateInfo(0).IsName(deathDialogue))
			yield return null;
		float time = 0;
		while (time < animator.GetCurrentAnimatorStateInfo(0).length)
		{
			time += Time.unscaledDeltaTime;
			yield return new WaitForEndOfFrame();
		}
		gameObject.SetActive(false);
		if (OnDialogueFullClose != null)
			OnDialogueFullClose();
	}
}

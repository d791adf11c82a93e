using UnityEngine;
using UnityEngine.UI;

// Had to create this script and its strange hierarchy of its associated script
// to issues with parallel animation and curve animation on multiple components when it came to
// shared selectors, e.g., refreshButton
// Basically, its children do the animation for the parent (animToCopy),
// (fading in and out and behaving as one of these children) 
public class UIAnimationCopy : UIAnimation
{
	/// <summary>
	/// Source whose state this copy drives; it must be assigned, since most members here
	/// dereference it.
	/// </summary>
	[SerializeField] private UIAnimationCopySource animToCopy;

	[SerializeField] private bool m_BackgroundStateWhenIn;
	public bool backgroundStateWhenIn { get { return m_BackgroundStateWhenIn; } }

	[SerializeField] private bool m_RefreshButtonStateWhenIn;
	public bool refreshButtonStateWhenIn { get { return m_RefreshButtonStateWhenIn; } }

	[SerializeField] private bool m_MultiSelectButtonStateWhenIn;
	public bool multiSelectButtonStateWhenIn { get { return m_MultiSelectButtonStateWhenIn; } }

	[SerializeField] private bool m_NoteButtonsStateWhenIn;
	public bool noteButtonsStateWhenIn { get { return m_NoteButtonsStateWhenIn; } }

	/// <summary>
	/// Phase and keep-active settings always come from the source, so every copy animates alike.
	/// </summary>
	public override bool isTwoPhase { get { return animToCopy.isTwoPhase; } }

	public override bool keepActive { get { return animToCopy.keepActive; } }



	public override bool IsAnimationDoingNothing()
	{
		return animToCopy.IsAnimationDoingNothing();
	}

	public override void SetAnimationCurve(AnimationClip clip, bool isIncoming, bool forceSinglePhase)
	{
		animToCopy.SetAnimationCurve(clip, isIncoming, forceSinglePhase, this);
	}


	public override void SetActive(bool state)
	{
		// Button states are applied before activation so they are already right on the first shown
		// frame.
		animToCopy.refreshButton.interactable = m_RefreshButtonStateWhenIn;
		animToCopy.multiSelectButton.interactable = m_MultiSelectButtonStateWhenIn;
		animToCopy.gameObject.SetActive(state);

		foreach (Selectable button in animToCopy.notesButtons)
			button.interactable = m_NoteButtonsStateWhenIn;

		gameObject.SetActive(state);
	}



	protected override void Awake()
	{
		// Without its own event component, a copy shares the source's and registers no listeners
		// of its own.
		animEvent = GetComponent<UIAnimationEvent>();

		if (animEvent == null)
			animEvent = animToCopy.GetComponent<UIAnimationEvent>();
		else
		{
			if (m_BackgroundStateWhenIn)
			{
				// Only copies that want a background show it on enter and hide it on exit.
				animEvent.AddListener(UIAnimationEvent.Type.EnterStart, () =>
				{
					animToCopy.backgroundFader.gameObject.SetActive(true);
				});

				animEvent.AddListener(UIAnimationEvent.Type.ExitEnd, () =>
				{
					animToCopy.backgroundFader.gameObject.SetActive(false);
				});
			}

			animEvent.AddListener(UIAnimationEvent.Type.EnterStart, () =>
			{
				animToCopy.refreshButton.interactable = m_RefreshButtonStateWhenIn;
			});

			animEvent.AddListener(UIAnimationEvent.Type.EnterStart, () =>
			{
				animToCopy.multiSelectButton.interactable = m_MultiSelectButtonStateWhenIn;
			});

			foreach (Selectable button in animToCopy.notesButtons)
				animEvent.AddListener(UIAnimationEvent.Type.EnterStart, () =>
				{
					// Notes buttons stay non-interactive in split screen even when this copy
					// allows them.
					if (ScreenAspectManager.IsFullScreen()) // only enable if fullscreen
						button.interactable = m_NoteButtonsStateWhenIn;
				});
		}
	}
}

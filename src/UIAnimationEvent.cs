using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class UIAnimationEvent : MonoBehaviour
{
	/// <summary>
	/// Serializable so Inspector-set callbacks persist.
	/// </summary>
	[System.Serializable]
	public class Entry // need this to serialize events
	{
		public UIAnimationEvent.Type eventID = UIAnimationEvent.Type.Init;
		public UnityEvent callback = new UnityEvent();
	}

	public enum Type
	{
		Init,
		ExitStart,
		ExitEnd,
		EnterStart,
		EnterEnd,
		Done
	};

	public List<UIAnimationEvent.Entry> delegates;

	// handles firing off the callback if one is hooked up to the eventID
	public void Execute(UIAnimationEvent.Type id)
	{
		if (delegates != null)
		{
			// Callbacks run in list order, and each matching entry fires.
			int count = delegates.Count;

			for (int i = 0; i < count; ++i)
			{
				UIAnimationEvent.Entry entry = delegates[i];

                if (entry.eventID == id && entry.callback != null)
                {
                    entry.callback.Invoke();
                }
			}
		}
	}

	// adds a call to delegate a particular event
	public void AddListener(UIAnimationEvent.Type id, UnityAction call)
	{
		// Attaches to existing entries of that type only; with no matching entry the call is
		// dropped silently.
		if (delegates != null)
		{
			int count = delegates.Count;

			for (int i = 0; i < count; ++i)
			{
				UIAnimationEvent.Entry entry = delegates[i];

				if (entry.eventID == id)
					entry.callback.AddListener(call);
			}
		}
	}

	// below are callbacks that are executed by the classes defining an animation, but can be overridden to provide different behaviour

	// called by UIAnimator as a transition starts, before OnExitStart or OnEnterStart
	public virtual void OnInit()
	{
		Execute(UIAnimationEvent.Type.Init);
	}

	// called from SetAnimationCurve() and shortened if middle step
	public virtual void OnEnterStart()
	{
		Execute(UIAnimationEvent.Type.EnterStart);
	}

	// called from SetAnimationCurve() if exit
	public virtual void OnExitStart()
	{
		Execute(UIAnimationEvent.Type.ExitStart);
	}

	// called after AnimateExit() within AnimateMiddleStep via child (isMiddleStep);
	public virtual void OnEnterEnd()
	{
		Execute(UIAnimationEvent.Type.EnterEnd);
	}

	// called after AnimateExit() within AnimateMiddleStep via child;
	public virtual void OnExitEnd()
	{
		Execute(UIAnimationEvent.Type.ExitEnd);
	}

	// essentially the same as EnterEnd but not called from a middle step
	public virtual void OnDone()
	{
		Execute(UIAnimationEvent.Type.Done);
	}
}

using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Onboarding tips shown in a panel, one slide per localised key. The intro slides play on the
/// first start and each screen's tip (doReactiveOnboarding) once; PlayerPrefs remembers both. A
/// slide with a registered callback runs it in place of a tip, handing it the action that moves on.
/// </summary>
public class OnboardingManager : MonoBehaviourSingleton<OnboardingManager>
{
    private const string shownPrefix = "_onboarding_shown_";

    [SerializeField] private GameObject panel;
    [SerializeField] private Text tipText;
    [SerializeField] private Button nextButton;
    [SerializeField] private string[] introSlides;

    private Dictionary<string, Action<Action>> callbacks = new Dictionary<string, Action<Action>>();
    private Queue<string> slides = new Queue<string>();

    public bool isActive
    {
        get { return panel.activeSelf; }
    }

    protected override void Awake()
    {
        base.Awake();
        nextButton.onClick.AddListener(AdvanceSlide);
    }

    private void Start()
    {
        PlayOnce("intro", introSlides);
    }

    public void RegisterCallback(string key, Action<Action> callback)
    {
        callbacks[key] = callback;
    }

    public void doReactiveOnboarding(string key)
    {
        PlayOnce(key, key);
    }

    private void PlayOnce(string prefsKey, params string[] keys)
    {
        if(PlayerPrefs.GetInt(shownPrefix + prefsKey, 0) == 1) {
            return;
        }
        PlayerPrefs.SetInt(shownPrefix + prefsKey, 1);

        foreach(string key in keys) {
            slides.Enqueue(key);
        }
        if(!isActive) {
            AdvanceSlide();
        }
    }

    public void AdvanceSlide()
    {
        Action<Action> callback;
        if(slides.Count == 0) {
            SetShown(false);
        } else if(callbacks.TryGetValue(slides.Peek(), out callback)) {
            slides.Dequeue();
            SetShown(false);
            callback(AdvanceSlide);
        } else {
            tipText.text = Localizer.Get(slides.Dequeue());
            SetShown(true);
        }
    }

    private void SetShown(bool shown)
    {
        if(shown != isActive) {
            panel.SetActive(shown);
            if(shown) {
                GUIMisc.RegisterBackFunction(AdvanceSlide);
            } else {
                GUIMisc.ClearBackFunction();
            }
        }
    }
}

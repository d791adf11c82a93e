/*
 * Builds the settings window once in Awake. It adds one toggle per Localizer language inside the
 * languageRegion toggle group, gives rows alternating background colours, binds a subtitles toggle
 * to SelrafenMoviePlayerBinding.useSubtitles, and grows the window to fit the longer list. Open
 * shows the window and registers Close with GUIMisc as the back action. The language and controls
 * sub-views hide the core region and register their own back action, which Close unwinds before
 * hiding the window.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsMenu : MonoBehaviour
{
    [SerializeField]
    private RectTransform window;
    [SerializeField]
    private RectTransform coreRegion;
    [SerializeField]
    private ToggleGroupOverride languageRegion;
    [SerializeField]
    private GameObject backCarat;
    [SerializeField]
    private Text langDisplay;
    [SerializeField]
    private ToggleBase subtitlesOption;
    [SerializeField]
    private GameObject optionPrefab;
    [SerializeField]
    private float optionHeight;
    [SerializeField]
    private Color[] bgColors;

    private ToggleBase activatingToggle;

    private void Awake()
    {
        //Create language options.
        for(int i = 0; i < Localizer.GetLanguageStrings().Length; i++)
        {
            // These are declared inside the loop body, so each listener below captures its own
            // language code and name.
            string currLangCode = Localizer.GetLanguageStrings()[i].code;
            string currLangName = Localizer.GetLanguageStrings()[i].name;

            GameObject element = Instantiate<GameObject>(optionPrefab);
            // Colours cycle by index, e.g. with two colours, rows 0, 2 and 4 get the first one.
            element.GetComponent<Image>().color = bgColors[i % bgColors.Length];
            element.name = currLangCode;

            element.GetComponent<ToggleBase>().group = languageRegion;

            element.GetComponentInChildren<Text>().text = currLangName;

            if (currLangCode == Localizer.currentLanguage)
            {
                // The current language is turned on before its listener is attached, so startup
                // neither calls SetLanguage nor sends analytics.
                element.GetComponent<ToggleBase>().isOn = true;
                SetLangText(currLangName);
            }

            element.GetComponent<ToggleBase>().onValueChanged.AddListener(delegate (bool isOn)
            {
                if (isOn)
                {
                    Localizer.SetLanguage(currLangCode);

                    AnalyticsWrapper.SendEvent("Settings", "Language change", currLangName);
                    SetLangText(currLangName);

                    // Choosing "en" turns subtitles off, and any other language turns them on.
                    if (currLangCode == "en")
                    {
                        subtitlesOption.isOn = false;
                    }
                    else
                    {
                        subtitlesOption.isOn = true;
                    }
                }
            });

            // Passing false keeps the prefab's local layout under the region instead of its world
            // position.
            element.transform.SetParent(languageRegion.transform, false);
        }

        //Recolor backgrounds so it's not all one color.
        for(int i = 0; i < coreRegion.childCount; i++)
        {
            coreRegion.GetChild(i).GetComponent<Image>().color = bgColors[i % bgColors.Length];
        }

        //Add subtitles toggle.
        subtitlesOption.isOn = SelrafenMoviePlayerBinding.useSubtitles;
        subtitlesOption.onValueChanged.AddListener(delegate (bool isOn)
        {
            SelrafenMoviePlayerBinding.useSubtitles = isOn;
            AnalyticsWrapper.SendEvent("Settings", "Subtitles " + (isOn ? "enabled" : "disabled"));
        });

        //Do sizing.
        window.sizeDelta += new Vector2(0, Mathf.Max(Localizer.GetLanguageStrings().Length, coreRegion.childCount) * optionHeight);
        //Set core size.
        coreRegion.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, coreRegion.childCount * optionHeight);
    }

    private void Start()
    {

    }

    public void SetLangText(string text)
    {
        langDisplay.text = text;
    }

    public void Open(ToggleBase t)
    {
        this.activatingToggle = t;
        this.gameObject.SetActive(true);

        AnalyticsWrapper.SendEvent("Main Menu Buttons", "Settings");
        GUIMisc.RegisterBackFunction(Close);
    }

    public void SetLanguageActive(bool active)
    {
        if (active)
        {
            GUIMisc.RegisterBackFunction(() =>
            {
                SetLanguageActive(false);
            });
        }
        else
        {
            GUIMisc.ClearBackFunction();
        }

        coreRegion.gameObject.SetActive(!active);
        languageRegion.gameObject.SetActive(active);

        backCarat.SetActive(active);
    }

    public void SetControlsActive(bool active)
    {
        if (active)
        {
            // This view's back action goes through SetLanguageActive(false), which shows the core
            // region again, hides the caret and clears the back entry.
            GUIMisc.RegisterBackFunction(() =>
            {
                SetLanguageActive(false);
            });
        }
        else
        {
            GUIMisc.ClearBackFunction();
        }

        coreRegion.gameObject.SetActive(!active);

        backCarat.SetActive(active);
    }

    public void Close()
    {
        // An open sub-view registered its own back function on top of Close's: it is closed (which
        // clears that entry), then Close's own entry is cleared, and no more.
        if(languageRegion.gameObject.activeSelf)
        {
            SetLanguageActive(false);
        }
        else if(!coreRegion.gameObject.activeSelf)
        {
            SetControlsActive(false);
        }
        GUIMisc.ClearBackFunction();

        // activatingToggle is set only by Open, so Close relies on Open having run first.
        activatingToggle.SetNoCallback(false);

        this.gameObject.SetActive(false);
    }
}

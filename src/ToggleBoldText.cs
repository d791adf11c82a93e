/*
 * Switches a localized text between bold with a replacement colour and its normal style with the
 * colour it had at Awake; bold is set only when Localizer allows style formatting, while the
 * colour swaps regardless.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleBoldText : TextAdjustLocalized {

    Color baseColor;
    
    protected virtual Color replacementColor {
        get {return MonoBehaviourSingleton<SectionsPopulator>.instance.boldReplacementColor;}
    }

    protected override void Awake() {
        base.Awake();
        baseColor = color;
    }
    
    public void ResetStyling() {
        base.fontStyle = FontStyle.Normal;
    }
    
    public void ToggleBold(bool isOn) {
        if (Localizer.allowStyleFormatting) {
            base.fontStyle = isOn ? FontStyle.Bold : FontStyle.Normal;
        }
        color = (isOn ? replacementColor : baseColor);
    }
}

using UnityEngine;

/// <summary>
/// The rate-the-app prompt, offered every rateInterval opened items until the user agrees, and
/// the newsletter sign-up dialog, both through DialogManager. No store page or sign-up service
/// is reached: the answer is logged and kept in PlayerPrefs.
/// </summary>
public static class RateRegisterDialogBox
{
    private const int rateInterval = 10;
    private const string counterKey = "_rate_counter";
    private const string ratedKey = "_rate_done";
    private const string emailKey = "_register_email";

    public static void IncrementRateCounter()
    {
        if(PlayerPrefs.GetInt(ratedKey, 0) == 1) {
            return;
        }
        int count = PlayerPrefs.GetInt(counterKey, 0) + 1;
        PlayerPrefs.SetInt(counterKey, count);

        if(count % rateInterval == 0) {
            var config = new DialogManager.DialogConfiguration.Builder("rate_title", "rate_message", new string[]{"no", "yes"}, (result) => {
                bool rate = result.buttonName == Localizer.Get("yes");
                if(rate) {
                    PlayerPrefs.SetInt(ratedKey, 1);
                    Debug.Log("Rating requested: the store page would open here");
                }
                AnalyticsWrapper.SendEvent("Pop-ups", "Rate", rate ? "Yes" : "No");
            }).Localize().HightlightButton().Build();
            DialogManager.instance.ConfigureDialog(config);
        }
    }

    public static void LaunchRegisterDialog()
    {
        var config = new DialogManager.DialogConfiguration.Builder("register_title", "register_message", new string[]{"cancel", "register_sign_up"}, OnRegisterResult)
            .AddInputField(PlayerPrefs.GetString(emailKey, string.Empty), "register_email").Localize().HightlightButton().Build();
        DialogManager.instance.ConfigureDialog(config);
    }

    private static void OnRegisterResult(DialogManager.DialogResult result)
    {
        if(result.buttonName != Localizer.Get("register_sign_up")) {
            return;
        }
        // Accepted: text before one '@', and a dot with text on both sides after it.
        string email = result.inputFieldText.Trim();
        int at = email.IndexOf('@');
        int dot = email.LastIndexOf('.');
        if(at > 0 && at == email.LastIndexOf('@') && dot > at + 1 && dot < email.Length - 1) {
            PlayerPrefs.SetString(emailKey, email);
            Debug.Log("Newsletter sign-up for " + email);
            AnalyticsWrapper.SendEvent("Pop-ups", "Newsletter", "Sign up");
        } else {
            DialogManager.instance.AddErrorToDialog("register_invalid_email");
        }
    }
}

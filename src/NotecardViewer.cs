using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The screen showing a saved notecard: its name and captured picture.
/// </summary>
public class NotecardViewer : MonoBehaviourSingleton<NotecardViewer>
{
    [SerializeField]
    private Text title;
    [SerializeField]
    private Image picture;

    public void InitWithContent(string cardName, Texture2D tex)
    {
        title.text = cardName;
        picture.sprite = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
    }

    /// <summary>
    /// The picture is released once the transition home has finished.
    /// </summary>
    public void OnReturnHome()
    {
        GUIMisc.ClearBackFunction();
        UIAnimator.instance.onAnimationComplete.AddListener(UnloadOnAnimationComplete);
    }

    private void UnloadOnAnimationComplete()
    {
        picture.sprite = null;
        UIAnimator.instance.onAnimationComplete.RemoveListener(UnloadOnAnimationComplete);
    }
}

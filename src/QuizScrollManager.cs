using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scroll area of a quiz question: Reset brings a new question back to the top, at rest.
/// </summary>
[RequireComponent(typeof(ScrollRect))]
public class QuizScrollManager : MonoBehaviour
{
    public void Reset()
    {
        ScrollRect scroll = GetComponent<ScrollRect>();
        scroll.velocity = Vector2.zero;
        scroll.normalizedPosition = new Vector2(0, 1);
    }
}

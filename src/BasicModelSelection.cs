/*
 * Selection strategy that uses the colour manager's reveal shader and hands select events straight
 * to SelectionFunctions.
 */
using UnityEngine;

public class BasicModelSelection : ISelectionStrategy
{
    public Shader revealSecretShader { get { return SystemLoader.instance.colorManager.revealSecretShader; } }

    public void SelectEvent()
    {
        SelectionFunctions.instance.SelectEvent();
    }
}

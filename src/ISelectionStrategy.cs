using UnityEngine;

/// <summary>
/// How a click on the model selects: whole structures, or landmarks on an isolated bone.
/// </summary>
public interface ISelectionStrategy
{
    Shader revealSecretShader { get; }
    void SelectEvent();
}

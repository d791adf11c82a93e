/*
 * Holds app-wide UI state next to the scene's EventSystem: a static interactable flag that raises
 * checkIfInteractable on every set, and a static stack of back-button overrides. While
 * interactable is true, Update reacts to Escape (the Android back key) by running the top
 * override, or by opening a localized exit dialog that quits on "yes" when no override exists.
 * Awake must run before RegisterBackFunction, ClearBackFunction or CheckTouch are used, since it
 * creates the stack and stores the EventSystem they rely on.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

[RequireComponent(typeof(EventSystem))]
public class GUIMisc : MonoBehaviour
{
    static bool isInteractable;

    public delegate void CheckIfInteractable(bool interactable);
    public static event CheckIfInteractable checkIfInteractable;
    
    //checks if the GUI should be interactable
    public static bool interactable {
        get { 
            return isInteractable; }
        set {
            isInteractable = value;
            // Handlers run on every set, even when the value is unchanged.
            if(checkIfInteractable != null) { checkIfInteractable(value); }
        }
    }

    // ANDROID BACK BUTTON FUNCTIONALITY
    static Stack<System.Action> overrideBackButtonFunctionality;
    static EventSystem currentEventSystem;

    protected void Awake()
    {
        // The stack is static and created only once, so overrides already registered survive the
        // Awake of later instances.
        if(overrideBackButtonFunctionality == null) {
            overrideBackButtonFunctionality = new Stack<Action>();
        }

        currentEventSystem = GetComponent<EventSystem>();
    }

    void Start()
    {
        OnboardingManager.instance.RegisterCallback("newsletter_popup", RegisterDialog);
    }

    public void RegisterDialog(System.Action advanceSlide)
    {
        RateRegisterDialogBox.LaunchRegisterDialog();
    }

    public static bool CheckTouch()
    {
        // True if the EventSystem is disabled, a notecard is active, or pointer 0 is over a UI
        // object.
        return (!currentEventSystem.enabled) || NotecardManager.instance.isActive || currentEventSystem.IsPointerOverGameObject(0);
    }

    public static void RegisterBackFunction(Action newFunction) {
        if(overrideBackButtonFunctionality.Count > 0) {
            // A function already on top is not pushed twice, though the same function may still
            // sit deeper in the stack.
            if(overrideBackButtonFunctionality.Peek() != newFunction) {
                overrideBackButtonFunctionality.Push(newFunction);
            }
        }
        else {
            overrideBackButtonFunctionality.Push(newFunction);
        }
    }

    public static void ClearBackFunction() {
        Debug.Log("Called ClearBackFunction!");
        // Popping an empty stack is ignored; only the top entry is removed, whichever caller
        // registered it.
        if(overrideBackButtonFunctionality.Count > 0) {
            overrideBackButtonFunctionality.Pop();
        }
    }

    void Update() {
        if(Input.GetKeyDown(KeyCode.Escape) && GUIMisc.interactable) {
             if(overrideBackButtonFunctionality.Count> 0)
            {
                // The override is invoked but not popped, so it keeps handling Escape until
                // ClearBackFunction removes it.
                overrideBackButtonFunctionality.Peek()();
            }
            else
            {
                Action<DialogManager.DialogResult> callback = delegate (DialogManager.DialogResult dialogResult)
                {
                    // Only the button whose name equals the localized "yes" text quits; any other
                    // choice just closes the dialog.
                    if (dialogResult.buttonName == Localizer.Get("yes"))
                    {
                        Application.Quit();
                    }
                };

                DialogManager.DialogConfiguration config = new DialogManager.DialogConfiguration.Builder("exit", "quit_msg", new string[] { "yes", "no" }, callback).Localize().Build();

                DialogManager.instance.ConfigureDialog(config);
            }
        }
    }

}

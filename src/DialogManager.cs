/*
 * Drives a single reusable modal dialog for the scene, reached through the static instance.
 * Callers build a DialogConfiguration with its Builder and pass it to ConfigureDialog, which shows
 * the dialog and fills in the title, message, buttons, optional input field and optional
 * hyperlink. Start must run first: it clones the button template into a pool, then hides the
 * dialog. Each button click closes the dialog before calling back with a DialogResult.
 * AddErrorToDialog shows an error row on the current dialog.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Prime31;

public class DialogManager : Scaler {

	/// <summary>
	/// Set in Awake, so the last DialogManager to wake is the one callers reach.
	/// </summary>
	public static DialogManager instance { get; private set; }

	[SerializeField] private Color headerColor;
	[SerializeField] private Color headerTextColor;
	[SerializeField] private Color confirmColor;
	[SerializeField] private Color textColor;

	[SerializeField] private Image header;
	[SerializeField] private Text headerText;

	[SerializeField] private Text messageText;

	// InputField and its placeholder text
	[SerializeField] private InputField inputField;
	[SerializeField] private Text inputFieldPlaceholderText;
	[SerializeField] private GameObject inputFieldObject;

	[SerializeField] private Text errorTextObject;

	[SerializeField] private GameObject hyperlinkButton;

	[SerializeField] private GameObject button;

	[SerializeField] private Sprite buttonLeft;
	[SerializeField] private Sprite buttonRight;
	[SerializeField] private Sprite buttonMiddle;
	[SerializeField] private Sprite buttonOutlineLeft;
	[SerializeField] private Sprite buttonOutlineRight;
	[SerializeField] private Sprite buttonOutlineMiddle;

	[SerializeField] private Sprite buttonSingle;

	/// <summary>
	/// Size of the button pool; Start raises any value below 2 to 2.
	/// </summary>
	[SerializeField] private int maxButtons;

	[SerializeField] private UnityEngine.Events.UnityEvent onShow;
	[SerializeField] private UnityEngine.Events.UnityEvent onClose;

	private List<DialogButton> m_buttons;


	public static void SetAndroidNativeDialogTheme()
	{
		EtceteraAndroid.setAlertDialogTheme(16974130);
	}

	/// <summary>
	/// Wraps one pooled button clone and caches its components so ConfigureDialog can restyle it
	/// without further lookups.
	/// </summary>
	private class DialogButton{

		public DialogButton(GameObject button){
			Container = button;
			Button = button.GetComponent<Button>();
			TextContainer = button.GetComponentInChildren<Text>();
			Image = Button.GetComponent<Image>();

			// GetComponentsInChildren includes the button's own Image first, so index 1 is the
			// first Image below it; each clone needs at least two Images or this throws.
			OutlineImage = button.GetComponentsInChildren<Image>()[1];
		}

		public GameObject Container { get; private set; }
		public Button Button { get; private set; }
		public Text TextContainer { get; private set; }
		public Image Image { get; private set; }
		public Image OutlineImage { get; private set; }
	}

	/// <summary>
	/// buttonName carries the clicked label as displayed (localized if requested) or the hyperlink
	/// text, not an index.
	/// </summary>
	public struct DialogResult{
		public string buttonName;
		public string inputFieldText;

		public DialogResult(string button, string inputText = null){
			buttonName = button;
			inputFieldText = inputText;
		}
	}

	/// <summary>
	/// Immutable once built; the nested Builder sets the private setters through its object
	/// initializer.
	/// </summary>
	public class DialogConfiguration{

		public string title { get; private set; }
		public string message { get; private set; }
		public string[] buttons { get; private set; }
		public Action<DialogResult> callback { get; private set; }
		public bool highlightButton { get; private set; }
		public bool localize { get; private set; }
		public string inputFieldText { get; private set; }
		public string placeholderText { get; private set; }
		public string hyperlinkText { get; private set; }

		public class Builder{

			private string m_title;
			private string m_message;
			private string[] m_buttons;
			private Action<DialogResult> m_callback;
			private bool m_highlightButton;
			private bool m_localize;
			private string m_inputFieldText;
			private string m_hyperlinkText;
			private string m_placeholderText = string.Empty;

			public Builder(string title, string message, string[] buttons, Action<DialogResult> callback = null){
				m_title = title;
				m_message = message;
				m_buttons = buttons;
				m_callback = callback;
			}

			/// <summary>
			/// Passing null for inputFieldText leaves the input field hidden, since ConfigureDialog
			/// checks it for null.
			/// </summary>
			public Builder AddInputField(string inputFieldText, string placeholderText){
				m_inputFieldText = inputFieldText;
				m_placeholderText = placeholderText;
				return this;
			}

			public Builder AddHyperlink(string hyperlinkText){
				m_hyperlinkText = hyperlinkText;
				return this;
			}

			/// <summary>
			/// Marks the last button, not the first, as the highlighted one.
			/// </summary>
			public Builder HightlightButton(){
				m_highlightButton = true;
				return this;
			}

			public Builder Localize(){
				m_localize = true;
				return this;
			}

			public DialogConfiguration Build(){
				return new DialogConfiguration{
					title = m_title,
					message = m_message,
					buttons = m_buttons,
					callback = m_callback,
					highlightButton = m_highlightButton,
					localize = m_localize,
					inputFieldText = m_inputFieldText,
					placeholderText = m_placeholderText,
					hyperlinkText = m_hyperlinkText
				};
			}
		}
	}

	protected void Awake() {

		instance = this;

		base.SetScale(transform.parent.GetComponent<CanvasScaler>(), 0f);

		// Guarantees Show and Close can Invoke these without null checks.
		if(onShow == null) onShow = new UnityEngine.Events.UnityEvent();
		if(onClose == null) onClose = new UnityEngine.Events.UnityEvent();
	}
		
	private void Start(){

		// configure the dialog manager according to the current theme
		header.color = headerColor;
		headerText.color = headerTextColor;
		inputField.textComponent.color = textColor;
		messageText.color = textColor;
		GetComponent<CanvasGroup>().alpha = 0.9f;

		// For example, an inspector value of 0 or 1 still gives two pooled buttons.
		maxButtons = maxButtons < 2 ? 2 : maxButtons;

		m_buttons = new List<DialogButton>();

		for(int i = 0; i < maxButtons; i++){
			GameObject g = Instantiate(button);
			// Clones go under the template's parent, so they take the template's place in the
			// layout.
			g.transform.SetParent(button.transform.parent);
			g.transform.localScale = Vector3.one;
			g.name = "button " + i;
			DialogButton b = new DialogButton(g);
			m_buttons.Add(b);
		}

		// The template is gone after this, so the pool size is fixed for the dialog's lifetime.
		Destroy(button);

		Close();
	}

	/// <summary>
	/// Call it after ConfigureDialog, which hides the error row again.
	/// </summary>
	public void AddErrorToDialog(string error, bool localize = true){

		if (localize) error = Localizer.Get (error);

		errorTextObject.transform.parent.gameObject.SetActive (true);
		errorTextObject.text = error;

		Show ();
	}

	public void ConfigureDialog(DialogConfiguration config){

		string title = config.title;
		string message = config.message;
		string[] buttonText = config.buttons;
		Action<DialogResult> callback = config.callback;
		bool highlightButton = config.highlightButton;
		string inputFieldText = config.inputFieldText;
		string placeholderText = config.placeholderText;
		string hyperlinkText = config.hyperlinkText;

		// Returns before Show, so a dialog with too many buttons is never opened and the previous
		// content stays as it was.
		if(buttonText.Length > m_buttons.Count){
			Debug.LogError("Error: tried to create a dialog with too many buttons. Increase max buttons or decrease number of buttons in your dialog.");
			return;
		}

		Show ();

		if(config.localize){
			title = Localizer.Get(title);
			message = Localizer.Get(message);

			if(placeholderText != null) placeholderText = Localizer.Get(placeholderText);
			if(hyperlinkText != null) hyperlinkText = Localizer.Get (hyperlinkText);

			Localizer.MultiSet(buttonText);
		}

		headerText.text = title;
		messageText.text = message;

		for(int i = 0; i < m_buttons.Count; i++){

			DialogButton b = m_buttons[i];

			if (i >= buttonText.Length) {
				b.Container.SetActive (false);
			} else {

				// With three buttons and highlighting on, only index 2 gets confirmColor with
				// white text; the others get a white image and textColor text.
				bool highlighted = (highlightButton && i == buttonText.Length - 1);

				b.Container.SetActive (true);
				b.TextContainer.text = buttonText [i];
				b.TextContainer.color = highlighted ? Color.white : textColor;
				b.Image.color = highlighted ? confirmColor : Color.white;
				b.Button.onClick.RemoveAllListeners ();

				// A lone button gets buttonSingle and keeps whatever outline sprite it had;
				// otherwise, with three buttons, index 0 is left, 1 is middle and 2 is right.
				if (buttonText.Length == 1) {
					b.Image.sprite = buttonSingle;
				} else {
					b.Image.sprite = i == 0 ? buttonLeft : (i == buttonText.Length - 1 ? buttonRight : buttonMiddle);
					b.OutlineImage.sprite = i == 0 ? buttonOutlineLeft : (i == buttonText.Length - 1 ? buttonOutlineRight : buttonOutlineMiddle);
				}
			}
		}

		if(inputFieldText != null){
			inputFieldObject.transform.parent.gameObject.SetActive(true);
			inputField.text = inputFieldText;
			inputFieldPlaceholderText.text = placeholderText;
		}else{
			inputFieldObject.transform.parent.gameObject.SetActive(false);
		}

		errorTextObject.transform.parent.gameObject.SetActive (false);	// reset the error message text

		if(hyperlinkText != null){
			hyperlinkButton.transform.parent.gameObject.SetActive(true);
			hyperlinkButton.GetComponent<Text>().text = hyperlinkText;
			hyperlinkButton.GetComponent<Button>().onClick.RemoveAllListeners();
			// Unlike the buttons, the hyperlink does not close the dialog; it only reports its
			// text and the input text.
			hyperlinkButton.GetComponent<Button>().onClick.AddListener(() => {
				DialogResult result = new DialogResult(hyperlinkText, inputField.text);
				if(callback != null) callback(result);
			});
		}else{
			hyperlinkButton.transform.parent.gameObject.SetActive(false);
		}

		for(int i = 0; i < m_buttons.Count; i++){
			// Copies the loop variable so each closure reads its own button.
			int index = i;
			m_buttons[i].Button.onClick.RemoveAllListeners();
			// Close is added before the callback, so a callback that opens another dialog through
			// ConfigureDialog runs Show after this Close and the new dialog stays visible.
			m_buttons[i].Button.onClick.AddListener(Close);
			m_buttons[i].Button.onClick.AddListener(() => {
				DialogResult result = new DialogResult(m_buttons[index].TextContainer.text, inputField.text);
				if(callback != null) callback(result);
			});
		}
	}

	private void Close(){
		onClose.Invoke();
		gameObject.SetActive (false);
	}

	private void Show(){
		onShow.Invoke ();
		gameObject.SetActive (true);
	}
}

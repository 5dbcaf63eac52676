// Stand-in for the NGUI UI library (the project's modified copy): UIInput, an input field. No
// keyboard is read: the text changes through value, which is validated (allowed characters,
// upper case, character limit), shown on the label (defaultText when empty) and runs onChange.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public enum InputType
	{
		Standard,
		AutoCorrect,
		Password,
	}

	public enum Validation
	{
		None,
		Integer,
		Float,
		Alphanumeric,
		Username,
		Name,
	}

	public enum KeyboardType
	{
		Default = 0,
		ASCIICapable = 1,
		NumbersAndPunctuation = 2,
		URL = 3,
		NumberPad = 4,
		PhonePad = 5,
		NamePhonePad = 6,
		EmailAddress = 7,
	}

	/// <summary>Project addition: whether input fields may be selected for typing at all.</summary>
	public static bool GuiEnableInput = true;

	public UILabel label;
	public InputType inputType = InputType.Standard;
	public KeyboardType keyboardType = KeyboardType.Default;
	public Validation validation = Validation.None;
	/// <summary>Most characters kept; 0 means no limit.</summary>
	public int characterLimit = 0;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	/// <summary>Project addition: a comment field, which keeps line breaks; other fields drop them.</summary>
	public bool GuiComment = false;
	/// <summary>Project addition: letters are turned to upper case.</summary>
	public bool GuiToUpper = false;

	[SerializeField] string mValue = "";
	[SerializeField] string mDefaultText = "";
	bool mSelected = false;

	/// <summary>Project addition: whether the field is being typed in now.</summary>
	public bool GuiInputNow
	{
		get { return mSelected; }
	}

	/// <summary>Shown on the label while the value is empty.</summary>
	public string defaultText
	{
		get { return mDefaultText; }
		set
		{
			mDefaultText = value ?? "";
			UpdateLabel();
		}
	}

	public string value
	{
		get { return mValue; }
		set
		{
			string v = Validate(value ?? "");
			if (mValue == v) return;
			mValue = v;
			UpdateLabel();
			ExecuteOnChange();
		}
	}

	void OnSelect(bool isSelected)
	{
		if (isSelected && !GuiEnableInput) return;
		mSelected = isSelected && enabled;
	}

	void OnDisable()
	{
		mSelected = false;
	}

	void ExecuteOnChange()
	{
		EventDelegate.Execute(onChange);
	}

	void UpdateLabel()
	{
		if (label == null) return;
		label.text = string.IsNullOrEmpty(mValue) ? mDefaultText : mValue;
	}

	/// <summary>The text with the characters this field does not take removed.</summary>
	string Validate(string text)
	{
		StringBuilder sb = new StringBuilder(text.Length);
		foreach (char ch in text)
		{
			char c = GuiToUpper ? char.ToUpperInvariant(ch) : ch;
			if ((c == '\n' || c == '\r') && !GuiComment) continue;
			if (!IsAllowed(c, sb)) continue;
			if (characterLimit > 0 && sb.Length >= characterLimit) break;
			sb.Append(c);
		}
		return sb.ToString();
	}

	bool IsAllowed(char c, StringBuilder sofar)
	{
		switch (validation)
		{
			case Validation.Integer:
				return (c >= '0' && c <= '9') || (c == '-' && sofar.Length == 0);
			case Validation.Float:
				return (c >= '0' && c <= '9') || (c == '-' && sofar.Length == 0) || (c == '.' && sofar.ToString().IndexOf('.') < 0);
			case Validation.Alphanumeric:
				return (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9');
			case Validation.Username:
				return (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9');
			case Validation.Name:
				return char.IsLetter(c) || c == ' ' || c == '\'';
			default:
				return true;
		}
	}
}

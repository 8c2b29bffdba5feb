/*
 * A modal text prompt loaded as a new prefab instance: Show stores the callback, finds the child
 * controls, clears the field and sets the prompt. OK passes the field text and Cancel passes null
 * through SetResult, which closes the dialog; Close then hands that result to the callback.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InputDialog : ModalFullScreenPanel
{
	Action<string> callback;

	TextMeshProUGUI infoText;
	TMP_InputField inputField;
	Button btnOk;
	Button btnCancel;

	static InputDialog _instance;
	static InputDialog instance => _instance ? _instance : (_instance = FindObjectOfType<InputDialog>(true));

	string result;

	void InitComponents()
	{
		infoText = Utils.GetChildComponentByName<TextMeshProUGUI>(this, "InfoText", true);
		inputField = Utils.GetChildComponentByName<TMP_InputField>(this, "InputField", true);

		btnOk = Utils.GetChildComponentByName<Button>(this, "ButtonOk", true);
		btnCancel = Utils.GetChildComponentByName<Button>(this, "ButtonCancel", true);

		Utils.SetButtonClickAction(btnOk, () => SetResult(inputField.text));
		Utils.SetButtonClickAction(btnCancel, () => SetResult(null));
	}

	protected override void Close()
	{
		base.Close();

		if(callback != null)
			callback(result);
	}

	void SetResult(string result)
	{
		this.result = result;
		Close();
	}

	public static void Show(string info, Action<string> callback)
	{
		var dlg = LoadInstance<InputDialog>();

		dlg.callback = callback;

		dlg.InitComponents();

		// Cleared on each Show so the prompt starts empty.
		dlg.inputField.text = "";
		dlg.infoText.text = info;
	}
}

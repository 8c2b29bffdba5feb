/*
 * A modal OK/Cancel dialog loaded as a new prefab instance: Show sets the callback before _Show
 * wires the buttons, so Cancel is visible only when a callback exists. Either button records
 * whether OK was pressed and closes, and Close then reports that result to the callback.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ConfirmDialog : ModalFullScreenPanel
{
	public TextMeshProUGUI infoText;

	public Button btnOk;
	public Button btnCancel;

	bool result;
	protected Action<bool> callback;

	protected void _Show(string info)
	{
		infoText = Utils.GetChildComponentByName<TextMeshProUGUI>(this, "InfoText", true);
		
		infoText.text = info;
		
		btnOk = InitButton("ButtonOk");
		btnCancel = InitButton("ButtonCancel");

		btnCancel.gameObject.SetActive(callback != null);
	}

	protected Button InitButton(string btnName)
	{
		var btn = Utils.GetChildComponentByName<Button>(this, btnName, true);

		Utils.SetButtonClickAction(btn, () =>
		{
			result = btn == btnOk;
			Close();
		});

		return btn;
	}


	protected override void Close()
	{
		base.Close();

		if(callback != null)
			callback(result);
	}

	public static ConfirmDialog Show(string info, Action<bool> callback = null) 
	{
		var dlg = LoadInstance<ConfirmDialog>();

		dlg.callback = callback;
		dlg._Show(info);

		return dlg;
	}
}

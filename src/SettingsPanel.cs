/*
 * A settings panel found once in the scene, even when inactive, and shown or hidden through Show.
 * Start finds the named child buttons and routes each active child Button's click to OnClick,
 * which toggles and saves music or sound preferences, goes home, shows the info text, uploads data
 * or opens the test manager. Refresh syncs the upload and test-manager visibility and the toggle
 * states, and also runs on each enable.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsPanel : MonoBehaviour
{
	Button btnInfo;
	ToggleButton btnSfx, btnMusic;
	Button btnHome, btnUpload, btnTestManager;

	static SettingsPanel _instance;
	public static SettingsPanel instance => _instance ? _instance : (_instance = FindObjectOfType<SettingsPanel>(true));

	void InitComponents()
	{
		btnInfo = Utils.GetChildComponentByName<Button>(this, "ButtonInfo", true);
		btnSfx = Utils.GetChildComponentByName<ToggleButton>(this, "ButtonSfx", true);
		btnMusic = Utils.GetChildComponentByName<ToggleButton>(this, "ButtonMusic", true);
		btnHome = Utils.GetChildComponentByName<Button>(this, "ButtonHome", true);
		btnUpload = Utils.GetChildComponentByName<Button>(this, "ButtonUpload", true);
		btnTestManager = Utils.GetChildComponentByName<Button>(this, "ButtonTestManager", true);

		// Inactive children are excluded here, so a button hidden when Start runs gets no click
		// action.
		foreach (var btn in GetComponentsInChildren<Button>())
			Utils.SetButtonClickAction(btn, () => OnClick(btn));
	}

	void OnEnable()
	{
		Refresh();
	}

	void Start()
	{
		InitComponents();
		Refresh();
	}

	void Refresh()
	{
		// OnEnable can run before Start has looked up the buttons; this guard skips Refresh until
		// then.
		if (!btnHome)
			return;

		btnUpload.gameObject.SetActive(DataUploader.canUpload);
		btnTestManager.gameObject.SetActive(TestManager.showable);

		btnMusic.SetState(Preferences.instance.music);
		btnSfx.SetState(Preferences.instance.sfx);
	}


	void OnClick(Button btn)
	{
		if (btn == btnMusic || btn == btnSfx)
		{
			if (btn == btnMusic)
				Preferences.instance.music = !Preferences.instance.music;
			else
				Preferences.instance.sfx = !Preferences.instance.sfx;

			// Saved and pushed to audio before Refresh redraws the toggles from the new values.
			Preferences.Save();
			AudioControl.OnPrefsUpdate();
			Refresh();
		}
		else if (btn == btnHome)
			GameControl.GoHome();

		else if (btn == btnInfo)
			ScrollConfirmDialog.Show(GameControl.language.GetInfoScreenText());

		else if (btn == btnUpload)
			DataUploader.UploadData();

		else if (btn == btnTestManager)
			TestManager.Show();
	}

	public static bool isShown => instance.gameObject.activeSelf;

	public static void Show(bool show)
	{
		instance.gameObject.SetActive(show);
	}
}

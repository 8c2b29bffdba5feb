/*
 * Top canvas controls: the journal button opens the journal screen when none exists and the close
 * button closes it, while the settings button toggles the settings panel and adds 's' to the test
 * manager's unlock sequence. Start also hides the settings panel and the close button.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TopCanvas : MonoBehaviour
{
	public Button btnJournal;
	public Button btnJournalClose;
	public Button btnSettings;


	/// <summary>
	/// Searched on every access, inactive objects included, with no caching.
	/// </summary>
	public static TopCanvas instance => FindObjectOfType<TopCanvas>(true);

	void Start()
	{
		btnJournal.onClick.AddListener(() => ShowJournal(true));
		btnJournalClose.onClick.AddListener(() => ShowJournal(false));
		ShowJournalCloseButton(false);

		btnSettings.onClick.AddListener(() =>
		{
			SettingsPanel.Show(!SettingsPanel.isShown);

			TestManager.AddToUnlockSequence('s');
		});
		SettingsPanel.instance.gameObject.SetActive(false);
	}

	void ShowJournal(bool show)
	{
		var journal = FindObjectOfType<Journal>();

		if (!show && journal)
			journal.Close();

		if (show && !journal)
			ScreenPrefabManager.CreateInstance<Journal>();

	}

	public static void ShowJournalCloseButton(bool show)
	{
		instance.btnJournalClose.gameObject.SetActive(show);
		instance.btnJournal.gameObject.SetActive(!show);
	}

	public static void SetGraphicAlternative(GraphicAlternative alt)
		=> AlterableScreenImage.SetAlternative(instance, alt);
}

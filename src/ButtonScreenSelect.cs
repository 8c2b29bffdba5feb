/*
 * A button that, when clicked, asks ScreenPrefabManager to create a screen keyed by this
 * GameObject's name; subclasses can override the click, interactability and component lookup.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ButtonScreenSelect : MonoBehaviour
{
	public TextMeshProUGUI	caption;

	protected Button button => GetComponent<Button>();

	protected virtual void Start()
	{
		button.onClick.AddListener(OnClick);
	}

	public virtual void	InitComponents()
	{
		caption = Utils.GetChildComponentByName<TextMeshProUGUI>(this, "Caption", false);
	}

	public virtual void SetInteractable(bool interactable)
		=> button.interactable = interactable;

	protected virtual void OnClick()
	{
		ScreenPrefabManager.CreateInstance(name);
	}
}

/*
 * Base for full-screen modal panels kept in a shared static list: LoadInstance instantiates the
 * prefab named after the type from the prefabs resource path, stretches it over the top canvas and
 * appends it; Close removes it and destroys or hides it. CloseCurrent closes the newest panel that
 * is active.
 */
using System.Collections.Generic;
using UnityEngine;

public class ModalFullScreenPanel : MonoBehaviour
{
	static List<ModalFullScreenPanel> instances = new List<ModalFullScreenPanel>();

	protected bool destroyOnDone;

	protected virtual void Close()
	{
		instances.Remove(this);

		if(destroyOnDone)
			Destroy(gameObject);
		else
			gameObject.SetActive(false);
	}

	public static bool CloseCurrent()
	{
		for(var i = instances.Count-1; i >= 0; i--)
			if (instances[i].isActiveAndEnabled)
			{
				instances[i].Close();
				return true;
			}

		return false;
	}

	protected static T LoadInstance<T>() where T : ModalFullScreenPanel
	{
		var go = (GameObject)Instantiate(Resources.Load(Paths.prefabs + typeof(T).Name));
		go.transform.SetParent(TopCanvas.instance.transform);

		go.transform.localPosition = Vector2.zero;
		go.transform.localScale = Vector3.one;
		go.GetComponent<RectTransform>().sizeDelta = Vector2.zero;

		var panel = go.GetComponent<T>();
		panel.destroyOnDone = true;
		instances.Add(panel);
		return panel;
	}
}

/*
 * Shows the shared arrow at this object's position, pointing its configured direction.
 */
using UnityEngine;

public class ArrowTarget : MonoBehaviour
{
	public Arrow.Direction direction = Arrow.Direction.Right;

	public void ShowArrow(bool hideArrowWhenItsDone) =>
		Arrow.Show(transform.position, direction, hideArrowWhenItsDone);

}

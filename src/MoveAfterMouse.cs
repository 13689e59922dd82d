/*
 * Each frame, sets the object's x and y to the mouse's pixel position measured from screen centre,
 * with x shifted 50 left.
 */
using UnityEngine;

[System.Serializable]
public class MoveAfterMouse : MonoBehaviour
{
	public virtual void Start()
	{
	}

	public virtual void Update()
	{
		Vector2 mousePositionPixels = (Vector2)Input.mousePosition;
		// With integer halving, a 1920-wide screen and mouse x 1000 give 1000-960-50 = -10.
		float xTmp = (mousePositionPixels.x- (Screen.width/2)-50);
		Vector3 tmpPos = this.transform.position;
		tmpPos.x = xTmp;
		this.transform.position = tmpPos;

		float yTmp = (mousePositionPixels.y - (Screen.height/2));
		Vector3 tmpCell = this.transform.position;
		tmpCell.y = yTmp;
		this.transform.position = tmpCell;
	}
}

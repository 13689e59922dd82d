/*
 * Spins its object about the Z axis at speed degrees per second.
 */
using UnityEngine;

public class WaitingCircle : MonoBehaviour
{
	public float speed = 100;
	
	void Update() {
		transform.Rotate(new Vector3(0, 0, Time.deltaTime * speed));
	}
	
	public void SetActive(bool a) {
		gameObject.SetActive(a);
	}
}

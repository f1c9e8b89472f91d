using UnityEngine;

/// <summary>
/// Race camera: stays behind and above the player car, turned as the car is.
/// </summary>
public class CameraFollow : MonoBehaviour
{
	public static CameraFollow instance;

	public float distance = 6f;
	public float height = 2.5f;

	Camera cam;

	//---------------------------------------------------------------------------

	void Awake()
	{
		instance = this;
		cam = GetComponent<Camera>();
	}

	//---------------------------------------------------------------------------

	void LateUpdate()
	{
		Transform target = GameManager.player.transform;

		transform.position = target.position - target.forward * distance + Vector3.up * height;
		transform.rotation = target.rotation;
	}

	//---------------------------------------------------------------------------

	/// <summary>
	/// Nitro widens the view and gives back the same amount at its end.
	/// </summary>
	public void AddFov(float val)
	{
		cam.fieldOfView += val;
	}
}

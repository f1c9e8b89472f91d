// Stand-in for Unity's rendering and UI (UnityEngine, UnityEngine.UI, UnityStandardAssets.ImageEffects):
// values only, nothing is drawn.
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60;

		/// <summary>The first active camera tagged "MainCamera".</summary>
		public static Camera main { get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.tag == "MainCamera"); } }
	}

	public class CanvasGroup : Component
	{
		public float alpha = 1;
	}

	public class CanvasRenderer : Component
	{
		float alpha = 1;

		public void SetAlpha(float value) { alpha = value; }
		public float GetAlpha() { return alpha; }
	}

	public class ParticleSystem : Component
	{
		public float startSize = 1;
		public bool isPlaying { get; private set; }
		public int particleCount { get; private set; }

		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		/// <summary>
		/// particleCount only grows here; in Unity emitted particles die at the end of their
		/// lifetime.
		/// </summary>
		public void Emit(int count) { particleCount += count; }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector3[] normals = new Vector3[0];
		public Vector4[] tangents = new Vector4[0];
		public Color[] colors = new Color[0];
		public Vector2[] uv = new Vector2[0];
		public int[] triangles = new int[0];

		public void Clear()
		{
			vertices = normals = new Vector3[0];
			tangents = new Vector4[0];
			colors = new Color[0];
			uv = new Vector2[0];
			triangles = new int[0];
		}
	}

	public class MeshFilter : Component
	{
		public Mesh mesh;
	}
}

namespace UnityEngine.UI
{
	public class Text : MonoBehaviour
	{
		public string text = "";
	}

	public class Image : MonoBehaviour
	{
		public float fillAmount = 1;

		public CanvasRenderer canvasRenderer { get { return GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>(); } }
	}

	public class Button : MonoBehaviour
	{
		public bool interactable = true;
	}

	public class Slider : MonoBehaviour
	{
		public float value;
	}

	public class Toggle : MonoBehaviour
	{
		public bool isOn;
	}
}

namespace UnityStandardAssets.ImageEffects
{
	public class ScreenOverlay : UnityEngine.MonoBehaviour
	{
		public float intensity = 1;
	}
}

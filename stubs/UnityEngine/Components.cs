// Stand-in for the Unity engine: built-in components as plain state: Camera (orthographic math), Animator, AudioSource.
namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		// the first enabled camera tagged MainCamera, else the first camera
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (Object o in FindObjectsOfType(typeof(Camera)))
				{
					if (o is Camera c && c.enabled && c.gameObject.tag == "MainCamera") return c;
					if (first == null) first = (Camera)o;
				}
				return first;
			}
		}

		public float orthographicSize { get; set; } = 5f;
		static float Aspect { get { return (float)Screen.width / Screen.height; } }

		// orthographic projection: the view spans 2*orthographicSize high around the camera's position
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 local = p - transform.position;
			return new Vector3(local.x / (2f * orthographicSize * Aspect) + 0.5f, local.y / (2f * orthographicSize) + 0.5f, local.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			return transform.position + new Vector3((v.x - 0.5f) * 2f * orthographicSize * Aspect, (v.y - 0.5f) * 2f * orthographicSize, v.z);
		}
		public Ray ScreenPointToRay(Vector3 s) { return new Ray(); }
	}

	public sealed class Animator : Behaviour
	{
		public float speed { get; set; } = 1f;
		public void Play(string stateName) { }
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public bool mute { get; set; }
		public void Play() { }
		public void PlayDelayed(float delay) { }
		public void Stop() { }
	}
}

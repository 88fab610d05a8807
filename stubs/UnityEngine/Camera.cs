// Stand-in for UnityEngine.Camera (Unity engine): an orthographic camera on the fixed 1920x1080
// screen. Nothing is rendered; screen <-> world points are computed from the camera's position and
// orthographic size: world = camPos + (screen - rectCenter) / (rectHeight / 2) * orthographicSize.
using System;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f;
		public DepthTextureMode depthTextureMode;
		private Rect m_PixelRect = new Rect(0f, 0f, -1f, -1f);

		// The whole screen unless set.
		public Rect pixelRect
		{
			get { return m_PixelRect.width < 0f ? new Rect(0f, 0f, Screen.width, Screen.height) : m_PixelRect; }
			set { m_PixelRect = value; }
		}

		public int pixelWidth { get { return (int)pixelRect.width; } }
		public int pixelHeight { get { return (int)pixelRect.height; } }
		public float aspect { get { Rect r = pixelRect; return r.height > 0f ? r.width / r.height : 1f; } }

		private float UnitsPerPixel { get { return orthographicSize / (pixelRect.height * 0.5f); } }

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Rect r = pixelRect;
			Vector3 cam = transform.position;
			float k = UnitsPerPixel;
			return new Vector3(cam.x + (position.x - r.center.x) * k, cam.y + (position.y - r.center.y) * k, cam.z + position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Rect r = pixelRect;
			Vector3 cam = transform.position;
			float k = UnitsPerPixel;
			return new Vector3(r.center.x + (position.x - cam.x) / k, r.center.y + (position.y - cam.y) / k, position.z - cam.z);
		}

		// Orthographic: the ray starts on the near plane under the screen point and looks along +z.
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 p = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			return new Ray(p, Vector3.forward);
		}
	}
}

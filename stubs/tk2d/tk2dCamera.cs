// Stand-in for tk2dCamera and tk2dCameraAnchor (2D Toolkit plug-in). tk2dCamera drives the
// orthographic UnityEngine.Camera on its object: the camera's orthographicSize is the view's
// half-height at zoom 1 (`orthographicSize`, taken from the Camera when left 0, or from the camera
// given as InheritConfig) divided by ZoomFactor. ScreenExtents is the visible area in camera-local
// world units (origin at the lower-left corner), with the screen's aspect. Instance is the
// tk2dCamera enabled last that is still enabled. tk2dCameraAnchor puts its object at a corner of a
// camera's view.
using System;
using System.Collections.Generic;
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
	private static readonly List<tk2dCamera> enabledCameras = new List<tk2dCamera>();

	// View half-height at zoom 1; 0 = the Camera's orthographicSize when this awakes.
	public float orthographicSize;

	private float zoomFactor = 1f;
	private tk2dCamera inheritConfig;
	private Camera screenCamera;

	public static tk2dCamera Instance
	{
		get
		{
			for (int i = enabledCameras.Count - 1; i >= 0; i--)
			{
				if (enabledCameras[i] != null) return enabledCameras[i];
				enabledCameras.RemoveAt(i);
			}
			return null;
		}
	}

	void Awake()
	{
		if (GetComponent<Camera>() == null) gameObject.AddComponent<Camera>();
		if (orthographicSize <= 0f) orthographicSize = ScreenCamera.orthographicSize;
		Register();
		UpdateCameraMatrix();
	}

	void OnEnable() { Register(); }

	void OnDisable() { enabledCameras.Remove(this); }

	void OnDestroy() { enabledCameras.Remove(this); }

	private void Register()
	{
		enabledCameras.Remove(this);
		enabledCameras.Add(this);
	}

	public Camera ScreenCamera
	{
		get
		{
			if (screenCamera == null) screenCamera = GetComponent<Camera>();
			return screenCamera;
		}
	}

	// Takes the zoom-1 view size of another tk2dCamera.
	public tk2dCamera InheritConfig
	{
		get { return inheritConfig; }
		set { inheritConfig = value; UpdateCameraMatrix(); }
	}

	// 2 shows half the width and height of 1.
	public float ZoomFactor
	{
		get { return zoomFactor; }
		set { zoomFactor = value; UpdateCameraMatrix(); }
	}

	// Half-height of the visible area now.
	private float HalfHeight
	{
		get
		{
			tk2dCamera config = inheritConfig != null && inheritConfig != this ? inheritConfig : this;
			float size = config.orthographicSize;
			if (size <= 0f && config.ScreenCamera != null) size = config.ScreenCamera.orthographicSize;
			return zoomFactor > 0f ? size / zoomFactor : size;
		}
	}

	private float Aspect
	{
		get { return ScreenCamera != null ? ScreenCamera.aspect : (Screen.height > 0 ? (float)Screen.width / Screen.height : 16f / 9f); }
	}

	public Rect ScreenExtents
	{
		get
		{
			float h = HalfHeight;
			float w = h * Aspect;
			return new Rect(-w, -h, 2f * w, 2f * h);
		}
	}

	// Applies the view size to the Camera.
	public void UpdateCameraMatrix()
	{
		Camera cam = ScreenCamera;
		if (cam != null) cam.orthographicSize = HalfHeight;
	}
}

public class tk2dCameraAnchor : MonoBehaviour
{
	private tk2dBaseSprite.Anchor anchorPoint = tk2dBaseSprite.Anchor.UpperLeft;
	private Camera anchorCamera;

	public tk2dBaseSprite.Anchor AnchorPoint
	{
		get { return anchorPoint; }
		set { anchorPoint = value; }
	}

	// The camera whose view is used (tk2dCamera.Instance's when none is set).
	public Camera AnchorCamera
	{
		get { return anchorCamera; }
		set { anchorCamera = value; }
	}

	// Moves this object (x and y; z is kept) to its anchor point of the camera's view.
	public void UpdateTransform()
	{
		Camera cam = anchorCamera;
		if (cam == null && tk2dCamera.Instance != null) cam = tk2dCamera.Instance.ScreenCamera;
		if (cam == null) return;
		float h = cam.orthographicSize;
		float w = h * cam.aspect;
		bool left = anchorPoint == tk2dBaseSprite.Anchor.UpperLeft || anchorPoint == tk2dBaseSprite.Anchor.LowerLeft;
		bool upper = anchorPoint == tk2dBaseSprite.Anchor.UpperLeft || anchorPoint == tk2dBaseSprite.Anchor.UpperRight;
		float dx = left ? -w : w;
		float dy = upper ? h : -h;
		Vector3 c = cam.transform.position;
		transform.position = new Vector3(c.x + dx, c.y + dy, transform.position.z);
	}

	void LateUpdate() { UpdateTransform(); }
}

// Stand-in for UnityEngine.Camera: keeps its settings and maps screen, viewport and world points
// with plain math from its transform (orthographic or perspective); nothing is rendered.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		float? aspectSet;

		public float orthographicSize = 5f;
		public bool orthographic;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float depth;
		public int cullingMask = -1;
		public Color backgroundColor;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public RenderingPath renderingPath = RenderingPath.Forward;
		public RenderTexture targetTexture;

		public bool isOrthoGraphic { get { return orthographic; } set { orthographic = value; } }
		public float near { get { return nearClipPlane; } set { nearClipPlane = value; } }
		public float far { get { return farClipPlane; } set { farClipPlane = value; } }
		public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
		public float aspect {
			get { return aspectSet ?? (float)pixelWidth / pixelHeight; }
			set { aspectSet = value; }
		}
		public void ResetAspect () { aspectSet = null; }

		// World to the camera's own space, which looks down its negative z.
		public Matrix4x4 worldToCameraMatrix {
			get { return Matrix4x4.Scale (new Vector3 (1f, 1f, -1f)) * Matrix4x4.TRS (transform.position, transform.rotation, new Vector3 (1f, 1f, 1f)).inverse; }
		}

		// The cameras alive and enabled, deepest first drawn.
		public static Camera[] allCameras {
			get {
				List<Camera> list = new List<Camera> ();
				foreach (Object o in FindObjectsOfType (typeof (Camera))) {
					Camera c = (Camera)o;
					if (c.enabled && c.gameObject.activeInHierarchy) list.Add (c);
				}
				list.Sort ((a, b) => a.depth.CompareTo (b.depth));
				return list.ToArray ();
			}
		}
		public static Camera main {
			get {
				foreach (Camera c in allCameras)
					if (c.CompareTag ("MainCamera")) return c;
				return null;
			}
		}
		public static Camera mainCamera { get { return main; } }
		/// <summary>
		/// Always the main camera here; in Unity, current is the camera rendering right now and is
		/// null outside rendering.
		/// </summary>
		public static Camera current { get { return main; } }

		// Half the view's height in world units at the given distance along the view.
		float HalfHeight (float distance)
		{
			return orthographic ? orthographicSize : distance * (float)Math.Tan (fieldOfView * Math.PI / 360.0);
		}

		public Vector3 ScreenToWorldPoint (Vector3 p)
		{
			// An aspect set by hand is not used here, since the width comes from pixel sizes,
			// while Unity's projection follows the set aspect.
			float half = HalfHeight (p.z), ph = pixelHeight / 2f;
			Vector3 local = new Vector3 ((p.x - pixelWidth / 2f) / ph * half, (p.y - ph) / ph * half, p.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToScreenPoint (Vector3 world)
		{
			Vector3 local = Quaternion.Inverse (transform.rotation) * (world - transform.position);
			float half = HalfHeight (local.z), ph = pixelHeight / 2f;
			if (half == 0f) half = float.Epsilon;
			return new Vector3 (local.x / half * ph + pixelWidth / 2f, local.y / half * ph + ph, local.z);
		}

		public Vector3 WorldToViewportPoint (Vector3 world)
		{
			Vector3 s = WorldToScreenPoint (world);
			return new Vector3 (s.x / pixelWidth, s.y / pixelHeight, s.z);
		}

		public Vector3 ViewportToWorldPoint (Vector3 v)
		{
			return ScreenToWorldPoint (new Vector3 (v.x * pixelWidth, v.y * pixelHeight, v.z));
		}

		public Ray ScreenPointToRay (Vector3 p)
		{
			Vector3 forward = transform.rotation * new Vector3 (0f, 0f, 1f);
			if (orthographic)
				return new Ray (ScreenToWorldPoint (new Vector3 (p.x, p.y, nearClipPlane)), forward);
			// The ray starts at the camera's position, whereas Unity starts it on the near clip
			// plane; both point through the same pixel.
			Vector3 far = ScreenToWorldPoint (new Vector3 (p.x, p.y, 1f));
			return new Ray (transform.position, far - transform.position);
		}
	}
}

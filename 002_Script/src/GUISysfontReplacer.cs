/*
 * Renders IMGUI-laid-out text through a SysFontText component. The constructor creates or reuses
 * the object carrying that component. startSysfontGUI maps a GUI rectangle, given in a 1280×720
 * reference layout, onto the font object's local position and builds a GUIStyle with invisible
 * normal text and no backgrounds. GUISysfont, called during OnGUI, sets GUI.matrix and returns
 * where to draw with that style, and updateSysfont changes the shown text. startSysfontGUI must
 * run before GUISysfont, which reads the camera and rectangle it stores.
 */
using UnityEngine;

public class GUISysfontReplacer {

    #region debug-plus

	/// <summary>
	/// Hides a GUIStyle's text by making it fully transparent while keeping the old color.
	/// resumeColor restores it only once, and the finalizer restores it if no caller did.
	/// </summary>
	public class FontColor
	{
		bool bColor_;
		GUIStyle style_;
		Color bkcolor_;

		public FontColor(GUIStyle style)
		{
			style_ = style;
			bkcolor_ = style.normal.textColor;
			style.normal.textColor = new Color(0f,0f,0f,0f);
			bColor_ = true;
		}
		
		public void resumeColor()
		{
			if(bColor_)
			{
				style_.normal.textColor = bkcolor_;
				bColor_ = false;
			}
		}

		~FontColor()
		{
			resumeColor();
		}
	}

	private GameObject creatorObject_;
	private GameObject fontObject_;
	
	private Rect inputRectGUI_;
	public static readonly Vector2 ScreenPc = new Vector2(1280, 720);//원본폰트의 해상도
	private Camera renderCameraGUI_;
	private GUIStyle inputStyle_;

	public GUISysfontReplacer(GameObject creatorObject, bool bAdd = false)
	{
		creatorObject_ = creatorObject;
		awakeSysfont(bAdd);
	}
	
	public GUIStyle inputStyle()
	{
		return inputStyle_;
	}
	
	public GameObject fontObject()
	{
		return fontObject_;
	}
	
	public SysFontText sysFontText()
	{
		return fontObject_.GetComponent<SysFontText>();
	}
	public void startSysfontGUI(Rect inputRect, float fz, GUIStyle style, SysFontText.PivotAlignment pivot, bool isMultiLine, Camera renderCamera=null)
	{
		// Without an explicit camera, uses the nearest ancestor of the creator that has a Camera,
		// or the main camera if none does.
		if (null == renderCamera)
		{
			// UI's parent recursive
			Transform tempTransform = creatorObject_.transform.parent;
			Camera sceneCameraComponent = null;
			while (null != tempTransform)
			{
				sceneCameraComponent = tempTransform.GetComponent<Camera>();
				if (null != sceneCameraComponent)
					break;
				
				tempTransform = tempTransform.transform.parent;
			}
			if (null == sceneCameraComponent)
				renderCameraGUI_ = Camera.mainCamera;
			else
				renderCameraGUI_ = sceneCameraComponent;
		}
		else
		{
			renderCameraGUI_ = renderCamera;
		}

		Vector2 bound;
		// bound becomes the rectangle's point named by the pivot, in GUI coordinates where y grows
		// downward. The default case uses the left edge minus half the width and the bottom edge.
		switch (pivot)
		{
		case SysFontText.PivotAlignment.TOP_LEFT:
			bound.x = inputRect.x;
			bound.y = inputRect.y;
			break;
		case SysFontText.PivotAlignment.TOP_CENTER:
			bound.x = inputRect.x + inputRect.width/2;
			bound.y = inputRect.y;
			break;
		case SysFontText.PivotAlignment.TOP_RIGHT:
			bound.x = inputRect.x + inputRect.width;
			bound.y = inputRect.y;
			break;
		case SysFontText.PivotAlignment.MIDDLE_LEFT:
			bound.x = inputRect.x;
			bound.y = inputRect.y + inputRect.height / 2;
			break;
		case SysFontText.PivotAlignment.MIDDLE_CENTER:
			bound.x = inputRect.x + inputRect.width / 2;
			bound.y = inputRect.y + inputRect.height / 2;
			break;
		case SysFontText.PivotAlignment.MIDDLE_RIGHT:
			bound.x = inputRect.x + inputRect.width;
			bound.y = inputRect.y + inputRect.height / 2;
			break;
		case SysFontText.PivotAlignment.BOTTOM_LEFT:
			bound.x = inputRect.x;
			bound.y = inputRect.y + inputRect.height;
			break;
		case SysFontText.PivotAlignment.BOTTOM_CENTER:
			bound.x = inputRect.x + inputRect.width / 2;
			bound.y = inputRect.y + inputRect.height;
			break;
		case SysFontText.PivotAlignment.BOTTOM_RIGHT:
			bound.x = inputRect.x + inputRect.width;
			bound.y = inputRect.y + inputRect.height;
			break;
		default:
			bound.x = inputRect.x - inputRect.width / 2;
			bound.y = inputRect.y + inputRect.height;
			break;
		}
		
		// Shifts the pivot point so the reference screen's center is the origin, flips y to point
		// up, and offsets by the camera and the font object's parent. For example, TOP_LEFT on
		// rect (100, 50, 200, 40) with the camera and parent at the origin gives (100 − 640, −(50
		// − 360)) = (−540, 310).
		startSysfont(
			new Rect(	bound.x - ScreenPc.x/2 + renderCameraGUI_.transform.position.x - fontObject_.transform.parent.position.x,
						-(bound.y - ScreenPc.y/2) + renderCameraGUI_.transform.position.y - fontObject_.transform.parent.position.y,
						inputRect.width,
						inputRect.height),
			fz, style.fontSize, style.normal.textColor, pivot, isMultiLine);
		inputRectGUI_ = new Rect(	inputRect.x - ScreenPc.x/2,
		                         	inputRect.y - ScreenPc.y/2,
		                         	inputRect.width,
		                         	inputRect.height);
		// Copied so the caller's style is untouched. Backgrounds are removed, normal text made
		// transparent and every offset zeroed, leaving the visible text to SysFontText.
		inputStyle_ = new GUIStyle(style);
		inputStyle_.normal.background = null;
		inputStyle_.hover.background = null;
		inputStyle_.active.background = null;
		inputStyle_.focused.background = null;
		inputStyle_.onNormal.background = null;
		inputStyle_.onHover.background = null;
		inputStyle_.onActive.background = null;
		inputStyle_.onFocused.background = null;
		inputStyle_.normal.textColor = new Color(0f,0f,0f,0f);
		inputStyle_.border = new RectOffset(0, 0, 0, 0);
		inputStyle_.margin = new RectOffset(0, 0, 0, 0);
		inputStyle_.padding = new RectOffset(0, 0, 0, 0);
		inputStyle_.overflow = new RectOffset(0, 0, 0, 0);
	}
	public void startSysfont(Rect inputRect, float fz, int fontSize, Color fontColor, SysFontText.PivotAlignment pivot, bool isMultiLine)
	{
		SysFontText fontText = fontObject_.GetComponent<SysFontText>();
		
		fontText.Pivot = pivot;
		
		// fz becomes the local z, setting depth relative to the parent.
		fontObject_.transform.localPosition = new Vector3(inputRect.x,
		                                                  inputRect.y,
		                                                  fz);
		// Width and height are truncated to whole pixels.
		fontText.MaxWidthPixels = (int)inputRect.width;
		fontText.MaxHeightPixels = (int)inputRect.height;
		fontText.IsMultiLine = isMultiLine;
		fontText.FontColor = fontColor;
		fontText.FontSize = fontSize;
	}
	public void updateSysfont(string str)
	{
		SysFontText fontText = fontObject_.GetComponent<SysFontText>();
		fontText.Text = str;
	}
	public Vector2 GUISysfont()
	{
		Camera camera = renderCameraGUI_;
		Plane plane = new Plane(camera.transform.forward, camera.transform.position );
		// scaler is the world distance between two screen points one pixel apart at the creator's
		// depth, i.e. world units per pixel there.
		float distance = plane.GetDistanceToPoint(creatorObject_.transform.position);
		float scaler = Vector3.Distance(camera.ScreenToWorldPoint(new Vector3 (0, 1, distance)),
		                                camera.ScreenToWorldPoint(new Vector3 (0, 0, distance)));
		// Scaling GUI coordinates by 1/scaler makes one GUI unit cover one world unit at that
		// depth, and offset is the screen center in those units. With scaler 0.5 on a 1280×720
		// screen, offset is (320, 180). A rect starting at the reference center gives
		// inputRectGUI_ (0, 0), which maps back to pixel (640, 360).
		GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(1/scaler, 1/scaler, 1));
		Vector2 offset = new Vector2(camera.pixelWidth*scaler/2, 
		                             camera.pixelHeight*scaler/2); 
		
		float posX = inputRectGUI_.x + offset.x;
		float posY = inputRectGUI_.y + offset.y;
		
		return new Vector2 (posX, posY);
	}

	~GUISysfontReplacer()
	{
		// Only drops the reference; the font GameObject is not destroyed here.
		fontObject_ = null;
	}
	
	/// <summary>
	/// Removes any GUIText, TextMesh and MeshRenderer from go.
	/// </summary>
	public static void destroyTextMesh(GameObject go)
	{
		GameObject.Destroy(go.GetComponent<GUIText>());
		GameObject.Destroy(go.GetComponent<TextMesh>());
		GameObject.Destroy(go.GetComponent<MeshRenderer>());
	}
	
	private void awakeSysfont(bool bAdd)
	{
		// By default a new child named SysFont, at the creator's origin, carries the text. With
		// bAdd, the component is added to the creator itself.
		if (!bAdd)
		{
			fontObject_ = new GameObject("SysFont");
			fontObject_.transform.parent = creatorObject_.transform;
			fontObject_.transform.localPosition = Vector3.zero;
		}
		else
		{
			fontObject_ = creatorObject_;
		}
		fontObject_.AddComponent<SysFontText>();
	}

    #endregion
}

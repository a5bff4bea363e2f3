/*
 * Builds a drum picker at run time: a group object gets a DrumPicker, the given objects are
 * reparented under it as its buttons, and an optional screen-sized half-transparent black mask
 * with a collider is added. The group stays inactive during setup and is activated at the end, so
 * DrumPicker's Awake, which sizes its per-item flags from menuList_, sees the filled list.
 */
using UnityEngine;

public class DrumPickerMake
{
	public static GameObject createDrum(string objName, Transform parent_, GameObject[] drumMenu, int iconSize_, int visibleNum_, Camera camera_ = null, bool bMask = true)
	{
		/* Drum */
		// Create Object
		Transform childTransform;
		GameObject drumMenuGroup = new GameObject(objName);
		drumMenuGroup.active = false;
		
		drumMenuGroup.AddComponent<DrumPicker>();
		drumMenuGroup.transform.parent = parent_;
		drumMenuGroup.transform.localPosition = Vector3.zero;
		
		DrumPicker drumPicker =drumMenuGroup.GetComponent<DrumPicker>();
		drumPicker.menuList_ = new System.Collections.Generic.List<UIButton>();
		// Falls back to the main camera when none is passed.
		drumPicker.camera_ = camera_ != null ? camera_ : Camera.mainCamera;
		drumPicker.iconSize_ = iconSize_;
		drumPicker.visibleNum_ = visibleNum_;
			
		// Set Child
		for(int i = 0; i < drumMenu.Length; ++i)
		{	
			childTransform = drumMenu[i].transform;
			childTransform.parent = drumMenuGroup.transform;
			// Every item starts at the group origin, and DrumPicker's layout then sets its y and
			// z.
			childTransform.localPosition = Vector3.zero;
			
			// Each object must carry a UIButton; otherwise a null entry is added to the list.
			UIButton childButton = childTransform.gameObject.GetComponent<UIButton>();
			drumPicker.menuList_.Add(childButton);
		}
		
		/// Mask用BoxCollider ///
		if(bMask)
		{
			GameObject collider = new GameObject(objName + "Mask");
			collider.transform.parent = drumMenuGroup.transform;
			
			childTransform = collider.transform;
			childTransform.position = Vector3.zero;
			// Local z of 2.125 matches the depth at which DrumPicker deactivates items.
			childTransform.localPosition = new Vector3(childTransform.localPosition.x, 
			                                           childTransform.localPosition.y, 
			                                           2.125f);
			collider.AddComponent<BoxCollider>();
			// The collider spans the screen size in pixels, taken as local units.
			collider.GetComponent<BoxCollider>().size = new Vector3(Screen.width, Screen.height, 1);
			
			// Collider Callback
			collider.AddComponent<ColliderCallback>();
			
			// Sprite描画
			Sprite sprite = collider.AddComponent<Sprite>();
            sprite.width = Screen.width;
            sprite.height = Screen.height;

			// Material
			var material = new Material(Shader.Find("Transparent/Diffuse"));
			var meshRenderer = collider.GetComponent<MeshRenderer>();
            meshRenderer.material = Singleton<MaterialLibrary>.Instance.find(material);
            // Black at 50 percent alpha.
            material.SetColor("_Color", new Color(0.0f, 0.0f, 0.0f, 0.5f));
			meshRenderer.sharedMaterial = material;
			meshRenderer.castShadows = false;
			meshRenderer.receiveShadows = false;
		}
		
		drumMenuGroup.active = true;
		return drumMenuGroup;
	}
}

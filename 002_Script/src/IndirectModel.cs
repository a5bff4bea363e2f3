/*
 * Keeps the wanted parent, local transform, colour, visibility and collision state for a weakly
 * referenced GameObject, and pushes that state onto it through update or the matching setter.
 * Assigning Model destroys the previous object and, for each child MeshRenderer, records the
 * MaterialLibrary shared material and builds an instanced copy. A colour matching the recorded
 * shared material keeps the shared one; any other colour moves the renderers onto their instanced
 * copies. Materials are swapped only when that choice differs from the one last applied.
 */
using UnityEngine;
using System.Collections.Generic;

public class IndirectModel
{
	public IndirectModel()
	{
		parent_ = new System.WeakReference(null);
		model_  = new System.WeakReference(null);
	}

	/// <summary>
	/// Resets the flags so the next update re-evaluates colour, and destroys the instanced copies;
	/// library materials are only dropped, not destroyed.
	/// </summary>
	private void clear()
	{
		isUseSharedMaterial_ = true;
		isLastUseSharedMaterial_ = true;
		isColorChanged_ = true;

		if(null != modifyMaterials_)
		{
			foreach(KeyValuePair<int, Material> kvp in modifyMaterials_)
			{
				UnityEngine.Object.Destroy(kvp.Value);
			}
			modifyMaterials_ = null;
		}

		if(null != materials_)
		{
			materials_ = null;
		}
	}

	/// <summary>
	/// applyColor can flip IsUseSharedMaterial, whose setter swaps materials at once, so the swap
	/// never waits for the next update.
	/// </summary>
	public void update()
	{
		applyParent();
		applySharedMaterial();
		applyColor();
		applyPosition();
		applyScale();
		applyRotation();
		applyVisible();
		applyCollision();
	}

	/// <summary>
	/// Re-parents on every update while both weak targets are alive; if either is gone it does
	/// nothing.
	/// </summary>
	private void applyParent()
	{
		GameObject model = (GameObject)model_.Target;
		if(null == model)
			return;
		GameObject parent = (GameObject)parent_.Target;
		if(null == parent)
			return;

		model.transform.parent = parent.transform;
	}

	/// <summary>
	/// Does work only after Color really changed or clear reset the flag, comparing color_ with
	/// each renderer's recorded shared material, looked up by instance ID.
	/// </summary>
	private void applyColor()
	{
		if(!isColorChanged_)
			return;

		isColorChanged_ = false;
		MeshRenderer renderer = Renderer;
		if(null != renderer){
			// Setting IsUseSharedMaterial false swaps this renderer onto its instanced copy first,
			// so sharedMaterial below is that copy and the library material is left unchanged.
			Color ambient = materials_[renderer.GetInstanceID()].color;
			if(!IsSameColor(ambient, color_))
			{
				IsUseSharedMaterial = false;
				renderer.sharedMaterial.color = color_;
			}
			else
			{
				IsUseSharedMaterial = true;
			}
			return;
		}

		GameObject model = Model;
		if(null == model)
			return;
		MeshRenderer[] renderers = model.GetComponentsInChildren<MeshRenderer>();
		if(null == renderers || 0 == renderers.Length)
			return;
		// One mismatching renderer is enough to move the whole model onto instanced copies.
		bool isDirty = false;
		foreach(MeshRenderer renderer_in_for in renderers)
		{
			Color ambient = materials_[renderer_in_for.GetInstanceID()].color;
			if(null != renderer_in_for.material && !IsSameColor(ambient, color_))
			{
				isDirty = true;
				break;
			}
		}

		IsUseSharedMaterial = !isDirty;
		if(!isDirty) //NOTE:二度手間であるが確実
			return;

		// Each sharedMaterial here is already the instanced copy assigned by the
		// IsUseSharedMaterial setter above.
		foreach(MeshRenderer renderer_in_for in renderers)
		{
			renderer_in_for.sharedMaterial.color = color_;
		}
	}
	/// <summary>
	/// Exact comparison with no tolerance, so 0.5 against 0.5000001 counts as different.
	/// </summary>
	bool IsSameColor(Color lhs, Color rhs)
	{
		return lhs.r == rhs.r &&
			   lhs.g == rhs.g &&
			   lhs.b == rhs.b &&
			   lhs.a == rhs.a;
	}

	/// <summary>
	/// Uses the cached Renderer when there is one, otherwise every child MeshRenderer.
	/// </summary>
	private void applySharedMaterial()
	{
		if(null == Model)
			return;

		if(isLastUseSharedMaterial_ == isUseSharedMaterial_)
			return;

		isLastUseSharedMaterial_ = isUseSharedMaterial_;

		MeshRenderer renderer = Renderer;
		if(null == renderer) {
			GameObject model = Model;
			if(null != model) {
				MeshRenderer[] renderers = model.GetComponentsInChildren< MeshRenderer >();
				foreach(MeshRenderer renderer_in_for in renderers) {
					if(!isUseSharedMaterial_){
						renderer_in_for.material = modifyMaterials_[renderer_in_for.GetInstanceID()];
						renderer_in_for.material.name = renderer_in_for.material.name + renderer_in_for.GetInstanceID().ToString();
					}
					else {
						// Puts the renderer back on the library's version of its recorded shared
						// material.
						renderer_in_for.material = Singleton< MaterialLibrary >.Instance.find(materials_[renderer_in_for.GetInstanceID()]);
					}
				}
			}
		}
		else {
			if(!isUseSharedMaterial_){
				renderer.material = modifyMaterials_[renderer.GetInstanceID()];
				renderer.material.name = renderer.material.name + renderer.GetInstanceID().ToString();
			}
			else {
				renderer.material = Singleton< MaterialLibrary >.Instance.find(materials_[renderer.GetInstanceID()]);
			}
		}
	}

	private void applyPosition()
	{
		GameObject model = (GameObject)model_.Target;
		if(null == model)
			return;
		// Position, scale and rotation are local, so they are relative to Parent once applyParent
		// has run.
		model.transform.localPosition = position_;
	}

	private void applyScale()
	{
		GameObject model = (GameObject)model_.Target;
		if(null == model)
			return;
		model.transform.localScale = scale_;
	}

	private void applyRotation()
	{
		GameObject model = (GameObject)model_.Target;
		if(null == model)
			return;
		model.transform.localRotation = rotation_;
	}

	/// <summary>
	/// Only the renderers' enabled flag changes; the GameObject stays active and its collider is
	/// left to applyCollision.
	/// </summary>
	private void applyVisible()
	{
		MeshRenderer renderer = Renderer;
		if(null == renderer) {
			GameObject model = Model;
			if(null != model) {
				MeshRenderer[] renderers = model.GetComponentsInChildren< MeshRenderer >();
				if(null != renderers && 0 < renderers.Length) { 
					foreach(MeshRenderer render in renderers) {
						render.enabled = isVisible_;
					}
				}
			}
		} else {
			renderer.enabled = isVisible_;
		}
	}

	/// <summary>
	/// Only a MeshCollider on the model itself is affected, not one on a child.
	/// </summary>
	private void applyCollision()
	{
		GameObject model = (GameObject)model_.Target;
		if(null == model)
			return;
		MeshCollider collider = model.GetComponent< MeshCollider >();
		if(null == collider)
			return;
		collider.enabled = isValidCollision_;
	}

	public GameObject Parent
	{
		get {
			return (GameObject)parent_.Target;
		}
		// Setting Parent reapplies all state, not only the parent link.
		set {
			parent_.Target = value;
			update();
		}
	}

	public GameObject Model
	{
		get {
			return (GameObject)model_.Target;
		}
		// The old GameObject is destroyed and clear runs before the null check on the new value.
		set {
			if(null != model_.Target)
				UnityEngine.Object.Destroy((GameObject)model_.Target);
			clear();

			if(null == value)
				return;
			model_.Target = value;
			// Drops the cached renderer so Renderer searches the new model.
			renderer_ = null;

			MeshRenderer[] renderers = value.GetComponentsInChildren< MeshRenderer >();
			if(null != renderers && 0 < renderers.Length) {
				MaterialLibrary library = Singleton< MaterialLibrary >.Instance;
				modifyMaterials_ = new Dictionary< int, Material >();
				materials_ = new Dictionary< int, Material >();
				foreach(MeshRenderer render in renderers) {
					// Keeps one shared and one instanced material per renderer instance ID.
					if(modifyMaterials_.ContainsKey(render.GetInstanceID())) {
						continue;
					}
					
					// Reads the renderer's current material, looks up the library's shared
					// equivalent and points the renderer back at it.
					Material sharedMaterial = library.find(render.material);
					Material instancedMaterial = (Material)UnityEngine.Object.Instantiate(sharedMaterial);
					// The copy uses the Transparent/Constant shader, so switching to it changes
					// shading as well as colour.
					instancedMaterial.shader = Shader.Find("Transparent/Constant");
					
					materials_.Add(render.GetInstanceID(), sharedMaterial);
					render.material = sharedMaterial;
					modifyMaterials_.Add(render.GetInstanceID(), instancedMaterial);
					render.castShadows = false;
					render.receiveShadows = false;
				}
			}
			// clear left isColorChanged_ true, so this update evaluates colour for the new model.
			update();
		}
	}

	/// <summary>
	/// Cached after the first lookup: the root's MeshRenderer or, unless IsMultiSubModel, the first
	/// child one; a null result makes the apply methods loop over all child renderers.
	/// </summary>
	public MeshRenderer Renderer
	{
		get {
			if(null != renderer_)
				return renderer_;
			GameObject model = (GameObject)model_.Target;
			if(null == model)
				return null;
			renderer_ = model.GetComponent< MeshRenderer >();
			if(null == renderer_ && !isMultiSubModel_) {
				renderer_ = model.GetComponentInChildren< MeshRenderer >();
			}
			return renderer_;
		}
	}

	/// <summary>
	/// Wanted material choice against the one last applied; applySharedMaterial swaps only when
	/// they differ.
	/// </summary>
	private bool isUseSharedMaterial_ = true;
	private bool isLastUseSharedMaterial_ = true;

	private bool isVisible_ = true;
	public bool IsVisible
	{
		get {
			return isVisible_;
		}
		set {
			isVisible_ = value;
			update();
		}
	}

	public bool IsUseSharedMaterial
	{
		get {
			return isUseSharedMaterial_;
		}
		set {
			isUseSharedMaterial_ = value;
			applySharedMaterial();
		}
	}

	private bool isValidCollision_ = true;
	public bool IsValidCollision
	{
		get {
			return isValidCollision_;
		}
		set {
			isValidCollision_ = value;
			applyCollision();
		}
	}

	private bool isColorChanged_ = true;
	/// <summary>
	/// The setter always calls applyColor, but only a different colour or a flag reset by clear
	/// makes it do work.
	/// </summary>
	public Color Color
	{
		get {
			return color_;
		}
		set {
			if(!IsSameColor(color_, value)){
				color_ = value;
				isColorChanged_ = true;
			}
			applyColor();
		}
	}

	public Vector3 Position
	{
		get {
			return position_;
		}
		set {
			position_ = value;
			applyPosition();
		}
	}

	public Vector3 Scale
	{
		get {
			return scale_;
		}
		set {
			scale_ = value;
			applyScale();
		}
	}

	public Quaternion Rotation
	{
		get {
			return rotation_;
		}
		set {
			rotation_ = value;
			applyRotation();
		}
	}
	/// <summary>
	/// Read only when Renderer first searches a model, which assigning Model triggers through
	/// update, so set this before assigning Model.
	/// </summary>
	public bool IsMultiSubModel
	{
		get {
			return isMultiSubModel_;
		}
		set {
			isMultiSubModel_ = value;
		}
	}

	/// <summary>
	/// Weak references do not keep the parent or model alive, and every apply method returns early
	/// when a target is gone.
	/// </summary>
	private System.WeakReference parent_ = null;
	private System.WeakReference model_ = null;

	/// <summary>
	/// Both keyed by MeshRenderer instance ID: instanced copies created and destroyed here, and
	/// shared materials from MaterialLibrary.
	/// </summary>
	private Dictionary< int, Material > modifyMaterials_ = null;
	private Dictionary< int, Material > materials_ = null;

	private Color color_ = Color.white;
	private Vector3 position_ = Vector3.zero;
	private Vector3 scale_ = Vector3.one;
	private Quaternion rotation_ = Quaternion.identity;
	private Quaternion localRotation_ = Quaternion.identity;
	private bool isMultiSubModel_ = false;

	private MeshRenderer renderer_ = null;
}

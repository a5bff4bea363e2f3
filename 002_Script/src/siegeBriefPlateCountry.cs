/*
 * Puts a country's plate texture on this object's material, with the texture name built from the
 * country id; IsSetup is true once a texture has been assigned, and a null id leaves it unchanged.
 */
using UnityEngine;

public class siegeBriefPlateCountry : MonoBehaviour {
	private	const string	formatName = "ui7_030_{0:D3}_1";
	private	bool			isSetup_;
	public	bool	IsSetup {
		get { return isSetup_; }
	}

	private void Awake() {
	}

	private void Start() {
	}
	
	private void Update() {
	}

	public void setup( string countryId_ ) {
		if ( countryId_ == null ) return;
		isSetup_ = false;

		//	countryId.
		string	strId = countryId_.Substring( 7, 2 );
		int		intId = int.Parse( strId );
		string	textureName = string.Format( formatName, intId );
		Texture	tex = SceneResources.load<Texture>( textureName );
		renderer.material.mainTexture	= tex;

		isSetup_ = true;
	}
}

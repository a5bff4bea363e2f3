/*
 * Debug tool for a colour-coded map. Start caches the texture's pixels. On every frame the left
 * button is held, Update reads the pixel under the pointer, normalises its channels and logs the
 * name LoginColorMapAccessor gives for that colour.
 */
using UnityEngine;

// 地図コレクション
public class mypageCollectionMap : MonoBehaviour {
  public Texture2D		mapTexture_g;
  private Color32[]		colPix_;

	// Use this for initialization
	void Start () {
    Debug.Log( mapTexture_g.format + ": " + mapTexture_g.width + ", " + mapTexture_g.height );
    colPix_ = mapTexture_g.GetPixels32();
	}
	
	// Update is called once per frame
	void Update () {
	  if ( Input.GetMouseButton( 0 ) ) {
      Vector3 pos = Input.mousePosition;
      int px = Mathf.FloorToInt( pos.x );
      int py = Mathf.FloorToInt( pos.y );
      if ( px >= 1024 ) {
        px = 1023;
      }
      // Indexes the cached array as rows of 1024 pixels. GetPixels32 and Input.mousePosition both
      // start at the bottom-left, so a pointer at (10.7, 2.3) reads index 2 * 1024 + 10 = 2058.
      int loc = py * 1024 + px;
      Color32 pix = colPix_[ loc];
      pix.r = checkColorValue( pix.r );
      pix.g = checkColorValue( pix.g );
      pix.b = checkColorValue( pix.b );
      string key = Singleton< LoginColorMapAccessor >.Instance.createKey( pix.r, pix.g, pix.b );
      string name = Singleton< LoginColorMapAccessor >.Instance.getName( key );
      Debug.Log( "key: " + key + ", name: " + name );
    }
	}

  /// <summary>
  /// Snaps six specific channel values onto neighbouring ones so that near shades produce the same
  /// key. Every other value is returned unchanged.
  /// </summary>
  private byte checkColorValue( byte col ) {
    switch ( col ) {
    case 0xEF:
      col = 0xF0;
      break;
    case 0xD3:
      col = 0xD2;
      break;
    case 0xD1:
      col = 0xD2;
      break;
    case 0xA4:
      col = 0xA5;
      break;
    case 0xB5:
      col = 0xB4;
      break;
    case 0x94:
      col = 0x96;
      break;
    }
    return col;
  }
}

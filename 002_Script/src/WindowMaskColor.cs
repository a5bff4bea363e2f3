/*
 * Full-screen colour overlay that follows a camera. on paints fadeObject's SimpleSprite with
 * maskColor_ and off makes it fully transparent. setZ moves the overlay just behind a given
 * object. Unlike WindowMask, on always shows the colour because there is no mask flag.
 */
using UnityEngine;

public class WindowMaskColor : MonoBehaviour {

	public GameObject fadeObject;
	private SimpleSprite sp_;
	public Color maskColor_;
	
	private bool maskFlag_ = false;
	
	public bool IsDraw
	{
		get{ return maskFlag_;}
	}
	
	// Use this for initialization
	public void init (GameObject targetCamera) {
		this.transform.parent = targetCamera.transform;
        this.transform.position = new Vector3(targetCamera.transform.position.x,
											 targetCamera.transform.position.y,
											 targetCamera.transform.position.z);

        draw(false);
	}
	
	public void on(){
		draw(true);
	}
	
	public void off(){
		draw(false);
	}
	
	private void draw(bool flg){
		// On the first draw the sprite is sized to the screen plus 32 in each dimension. Later
		// changes to the screen size are not picked up.
		if(null == sp_){
			sp_=fadeObject.GetComponent<SimpleSprite>();
			sp_.width=Screen.width+32f;
			sp_.height=Screen.height+32f;
		}
		
		if(flg){
			sp_.Color=maskColor_;
		}
		else{
			sp_.Color=new Color(0f,0f,0f,0f);			
		}
	}
	
	#region Gameobjectの描画位置（深度）に合わせて、非表示物を配置する
	public void setZ(GameObject target){
		Vector3 sepPos = this.transform.position;
        // 0.1 behind target in z, the same spacing WindowMask uses.
        sepPos.z = target.transform.position.z + 0.1f;
		this.transform.position=sepPos;
	}
	#endregion
}

/*
 * Grabs the whole screen once, encodes it as a JPEG at quality 75 and hands it to the hosting web
 * page as a base64 data URL that the browser navigates to. Awake starts the capture coroutine,
 * which sets the shared static flag when done; Update then destroys the game object.
 */
using UnityEngine;
using System.Collections;

public class JPGScreenShot : MonoBehaviour {
	public JPGScreenShot(){
		
	}
	/// <summary>
	/// Static, so it is shared by every instance; Awake resets it, and WriteFile or the end of the
	/// capture sets it true.
	/// </summary>
	static private bool isFinish_ = false; 
	/// <summary>
	/// Adding the component is enough to start a capture, because Awake runs and starts the
	/// coroutine.
	/// </summary>
	public static GameObject create()
	{
		var go = new GameObject("ScreenShot");
		go.AddComponent<JPGScreenShot>();
		return go;
	}
	
	void Awake()
	{
		Debug.Log("Taking JPGScreenShot");
		isFinish_ = false;
		StartCoroutine(ScreenShot());
	}
	
	void Update () {
	
        // Since the flag is static, one finished capture makes every live instance destroy itself.
        if (isFinish_) {
          Destroy(this.gameObject);
 		}
		
	
	}
	IEnumerator ScreenShot(){
		
		// ReadPixels needs the frame fully rendered, so it waits for the end of the frame.
		yield return new WaitForEndOfFrame();
		Texture2D tex = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        tex.ReadPixels(new Rect(0,0,Screen.width, Screen.height), 0, 0);
        tex.Apply();
           
        
		yield return new WaitForSeconds(0.1f);
		
		JPGEncoder encoder = new JPGEncoder(tex, 75.0f);
		encoder.doEncoding();




		// Checks the encoder once per second until it reports done.
		while(!encoder.isDone){
			
			yield return new WaitForSeconds(1.0f);
		}
				
		string _data= System.Convert.ToBase64String(encoder.GetBytes());
		Application.ExternalEval("document.location.href='data:octet-stream;base64,"+_data+"'");
		isFinish_ = true;
	}
	
	static void WriteFile(string fileName , byte[] bytes ) {
		
		string savePath = Application.dataPath + "/../" + fileName;
     		var fs = new System.IO.FileStream(savePath, System.IO.FileMode.Create);
		try{
     			var writer = new System.IO.BinaryWriter(fs);
		     	writer.Write(bytes);
		 	writer.Close();										
		}
		catch{
			
		}
		finally{
		     	if(fs != null) fs.Close();										
			isFinish_ = true; 	
			}
		
	}
					
}

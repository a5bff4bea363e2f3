/*
 * Maps the pointer position to a colored region of a mask image and reports region focus and
 * clicks to observers. Start reads a binary mask from colorMaskData into MaskInfo, a list of
 * Blocks that each hold a bounding box, an RGB key and a 1-bit-per-pixel shape. It also gives the
 * object a board mesh and a mesh collider, so raycasts return texture coordinates. Each frame,
 * checkRegion raycasts from the mouse, converts the hit to mask pixels, finds the first block
 * covering that pixel, and sends hitcolor, unfocuscolor or decidecolor to every observer.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System;

public class mypageColorMask : MonoBehaviour {

	public TextAsset	colorMaskData;
	public Camera		targetCamera;
	public Texture2D	texture;
	public Vector3		cursorPos = new Vector3(0.0f, 0.0f, 0.0f);
	public List<LoginObserver> observers = new List<LoginObserver>();
	public bool bCollide;
	public bool bRenderTexture = true;

	private MaskInfo	maskInfo = new MaskInfo();
	/// <summary>
	/// The block under the pointer in the previous frame. Comparing against it turns continuous
	/// hovering into single focus-change events.
	/// </summary>
	private Block		curHitBlock;

	// Use this for initialization
	void Awake () {
		if( null == renderer ) {
			gameObject.AddComponent<MeshRenderer>();
		}
		// The mask is drawn as a white-tinted overlay at 40% opacity, and only when bRenderTexture
		// is set.
		renderer.material.shader	= Shader.Find("Transparent/Diffuse");
		renderer.material.mainTexture = texture;
		renderer.enabled			= bRenderTexture;
		renderer.material.color		= new Color(1.0f, 1.0f, 1.0f, 0.4f);
	}

	void Start() {
		byte[] bytes	= colorMaskData.bytes;

		using (Stream stream = new MemoryStream(bytes)) {
			using (BinaryReader br = new BinaryReader(stream)) {
				maskInfo.set(br);
			}
		}

		MeshFilter meshFilter = GetComponent<MeshFilter>();
		if( null == meshFilter) {
			gameObject.AddComponent<MeshFilter>();
			meshFilter = gameObject.GetComponent<MeshFilter>();
			// A board sized in mask pixels is created only when there is no MeshFilter; an
			// existing mesh is kept as it is.
			meshFilter.mesh = BattleDummyPrimitive.createBoard(maskInfo.srcWidth, maskInfo.srcHeight);
		}

		// Unity fills RaycastHit.textureCoord only for MeshCollider hits, which is why a mesh
		// collider is added.
		gameObject.AddComponent<MeshCollider>();
		MeshCollider myCollider = gameObject.GetComponent<MeshCollider> ();

		if( null == targetCamera ) {
			targetCamera = Camera.mainCamera;
		}

		return;
	}

	// Update is called once per frame
	void Update () {
		checkRegion();
	}

	private void checkRegion() {
		cursorPos = Input.mousePosition;
		Ray ray = targetCamera.ScreenPointToRay( cursorPos );
		RaycastHit hit = new RaycastHit();

		// A ray that misses the map hits no block, so a hovered region is unfocused below.
		bCollide = Physics.Raycast(ray, out hit);
		Block hitBlock = null;
		if( bCollide ) {
			// UV v grows upward while mask rows grow downward, hence the flip. Example: a 512x256
			// mask hit at uv (0.25, 0.75) gives x 128 and y 64.
			int x = (int)(maskInfo.srcWidth * hit.textureCoord.x);
			int y = (int)(maskInfo.srcHeight * (1.0f - hit.textureCoord.y));
			hitBlock = maskInfo.getCollideBlock(x, y);
		}
		if( null != hitBlock ) {
			// When the block changes, the previous block is unfocused first and then the new one
			// is announced. A click in the frame the block changes is not reported as decidecolor.
			if( curHitBlock != hitBlock ) {
				LoginDebug.Log(" Hit! : rgb = " + hitBlock.r +", " + hitBlock.g +", " + hitBlock.b, 1);

				if( curHitBlock != null ) {
					Hashtable unfocusHash = new Hashtable();
					unfocusHash["region_left"]		 = curHitBlock.left;
					unfocusHash["region_top"]		 = curHitBlock.top;

					foreach( LoginObserver observer in observers ) {
						observer.handler("unfocuscolor", curHitBlock.r, curHitBlock.g, curHitBlock.b, unfocusHash);
					}
				}

				Hashtable hitHash = new Hashtable();
				hitHash["region_left"]		 = hitBlock.left;
				hitHash["region_top"]		 = hitBlock.top;
				hitHash["world_x"]			 = (int)this.transform.position.x ;
				hitHash["world_y"]			 = (int)this.transform.position.y ;
				hitHash["src_width"]			 = (int)maskInfo.srcWidth;
				hitHash["src_height"]			 = (int)maskInfo.srcHeight;

				foreach( LoginObserver observer in observers ) {
					observer.handler("hitcolor", hitBlock.r, hitBlock.g, hitBlock.b, hitHash);
				}
			}
			else if( Input.GetButtonDown("Fire1") ) {
				Hashtable decideHash = new Hashtable();
				decideHash["region_left"]		 = hitBlock.left;
				decideHash["region_top"]		 = hitBlock.top;
				decideHash["world_x"]			 = (int)this.transform.position.x ;
				decideHash["world_y"]			 = (int)this.transform.position.y ;
				decideHash["src_width"]			 = (int)maskInfo.srcWidth;
				decideHash["src_height"]			 = (int)maskInfo.srcHeight;

				foreach( LoginObserver observer in observers ) {
					observer.handler("decidecolor", hitBlock.r, hitBlock.g, hitBlock.b, decideHash);
				}
			}
		}
		else if( curHitBlock != null ) {
			Hashtable unfocusHash = new Hashtable();
			unfocusHash["region_left"]		 = curHitBlock.left;
			unfocusHash["region_top"]		 = curHitBlock.top;

			foreach( LoginObserver observer in observers ) {
				observer.handler("unfocuscolor", curHitBlock.r, curHitBlock.g, curHitBlock.b, unfocusHash);
			}
		}

		// Stored even when null, so leaving the map sends unfocuscolor once rather than every
		// frame.
		curHitBlock = hitBlock;
	}

	public void reset() {
		foreach( LoginObserver observer in observers ) {
			// Observers get a zero color and a null hash, so their handlers must accept a null
			// hash.
			observer.handler("unfocuscolor", 0, 0, 0, null);
		}
	}

	private class MaskInfo {

		private char[]			magic = new char[4];
		private uint			size;
		public uint				srcWidth;				// ピクセルの横幅
		public uint				srcHeight;				// ピクセルの縦幅

		private List<Block> blocks = new List<Block> ();

		public MaskInfo () {}

		/// <summary>
		/// Layout: four magic chars, then width, height and block count as little-endian uint32,
		/// then that many blocks. On a magic mismatch it returns false with no blocks loaded, so
		/// every later lookup finds nothing.
		/// </summary>
		public bool set(BinaryReader br) {
			magic	= br.ReadChars(4);
			char[] MAGIC = { 'M', 'S', 'K', 'B' };

			for(int i=0; i<MAGIC.GetLength(0); i++) {
				if( magic[i] != MAGIC[i] ) {
					return false;
				}
			}

			srcWidth	= br.ReadUInt32();
			srcHeight	= br.ReadUInt32();
			size		= br.ReadUInt32();

			for(uint i=0; i<size; i++) {
				Block block = new Block();
				block.set(br);
				blocks.Add(block);
			}

			return true;
		}

		public Block getCollideBlock(int x, int y) {
			// A linear scan in file order; where blocks overlap, the earlier one wins.
			foreach( Block block in blocks ) {
				if( block.isCollide(x, y) ) {
					return block;
				}
			}
			return null;
		}
	}

	private class Block {

		private uint size;					// 全体のバイト数
		public int left;					// 座標横
		public int top;						// 座標縦
		private int width;					// 横ビット数
		private int height;					// 縦何行か
		public byte r;
		public byte g;
		public byte b;
		private byte a;
		private int bytePitch;				// 横幅分のバイト数(８の倍数になってます)
		/// <summary>
		/// Row-major bits, bytePitch bytes per row, most significant bit first.
		/// </summary>
		private List<byte> bitData = new List<byte>();

		public Block() {}

		// LittleEndianでデータが格納されています
		public void set(BinaryReader br) {
			size		= br.ReadUInt32();
			left		= br.ReadInt32();
			top			= br.ReadInt32();
			width		= br.ReadInt32();
			height		= br.ReadInt32();
			r			= br.ReadByte();
			g			= br.ReadByte();
			b			= br.ReadByte();
			a			= br.ReadByte();
			bytePitch	= br.ReadInt32();

			for(int i=0; i<bytePitch*height; i++) {
				byte byteData = br.ReadByte();
				bitData.Add(byteData);
			}
		}

		// 指定した座標がビットの中にあるか
		public bool isCollide(int x, int y) {
			// 存在するか
			if( x >= left && x <= left+width-1 && y >= top && y <= top+height-1 ) {
				// Example: left 10, top 20, bytePitch 2 and point (13, 22) give bx 3, by 2, index
				// 2*2 + 3/8 = 4 and bit mask 0x10.
				int bx = x - left;
				int by = y - top;
				// ビット位置
				int index = bytePitch * by + bx / 8;

				// off-by-oneエラーになることがある
				if( bitData.Count <= index) {
					LoginDebug.LogWarning("Collide bit elem is over. (e = " +index +", count = " +bitData.Count, 1);
					return false;
				}

				byte b = bitData[index];

				byte collide = (byte)(1 << (7 - (bx%8)));
				if( (b & collide) != 0) {
					return true;
				}
			}
			return false;
		}
	}
}

/*
 * Holds a one-bit-per-pixel mask read from a byte array that starts with a size header, and
 * answers pixel queries by integer coordinates, by normalized UV, or by a Vector2. Lookups outside
 * the mask, or before any data is loaded, return false instead of throwing.
 */
using System.Collections;
using System.IO;
using UnityEngine;


// 1ビットを1ピクセルとするテクスチャー
public class BitsTexture {
	int width_;
	int height_;
	BitArray pixels_;

	public BitsTexture()
	{
	}
	
	//------------------------------------
	public BitsTexture(byte[] bytes)
	{
		setup(bytes);
	}
	
	//------------------------------------
	public void setup(byte[] bytes)
	{
		if (bytes == null)
		{
			Debug.LogError("error: byte array is null");
			return;
		}

        using (Stream stream = new MemoryStream(bytes))
        {
            using (BinaryReader binary = new BinaryReader(stream))
            {
                width_ = binary.ReadInt32();
                height_ = binary.ReadInt32();
                // Layout: two little-endian Int32 values (width, then height), followed by
                // width*height/8 bytes of packed bits. Integer division drops remainder bits; for
                // example, 10x1 reads only 1 byte, which holds 8 bits.
                byte[] pixelByte = binary.ReadBytes((width_ * height_) / 8);

                pixels_ = new BitArray(pixelByte);
            }
        }
    }
	
	//------------------------------------
	public void clear()
	{
		width_ = height_ = 0;
		pixels_ = null;
	}
	
	//-----------------------------------
	public bool this[int x, int y] {
		get {
            if (isInside(x, y) == false)
            {
                return false;
            }

			// Bits are stored row-major at index y*width+x.
			return pixels_[y * width_ + x];
		}
	}

    //-----------------------------------
    public bool this[float u, float v]
    {
        get
        {
            // Maps 0..1 to 0..size-1 by truncation; for example, width 64 with u 0.5 gives x 31.
            int x = (int)(u * (width_ - 1));
            int y = (int)(v * (height_ - 1));

            return this[x, y];
        }
    }

    //-----------------------------------
    public bool this[Vector2 uv]
    {
        get
        {
            return this[uv.x, uv.y];
        }
    }

    //-----------------------------------
    private bool isInside(int x, int y)
    {
        // The pixels_.Length check matters because the packed data can hold fewer bits than
        // width*height.
        if (null == pixels_ || 0 > x || 0 > y || width_ <= x || height_ <= y || y * width_ + x >= pixels_.Length)
        {
            return false;
        }

        return true;
    
    }
}

// Stand-in for the JPGEncoder script (a texture to JPEG bytes): the encoding is done by the
// StbImageWriteSharp package.
using System;
using System.Collections;
using System.IO;
using StbImageWriteSharp;
using UnityEngine;

public class JPGEncoder : IDisposable
{
	Texture2D texture;
	int quality;
	byte[] bytes;

	public bool isDone { get; private set; }

	/// <param name="quality">1 to 100</param>
	public JPGEncoder (Texture2D texture, float quality)
	{
		this.texture = texture;
		this.quality = Mathf.Clamp ((int)quality, 1, 100);
	}

	public void doEncoding ()
	{
		int w = texture.width, h = texture.height;
		byte[] rgb = new byte[w * h * 3];
		// A texture's first row is its bottom one; a JPEG starts at the top.
		for (int y = 0; y < h; y++)
			for (int x = 0; x < w; x++) {
				Color c = texture.GetPixel (x, h - 1 - y);
				int i = (y * w + x) * 3;
				rgb[i] = (byte)(Mathf.Clamp01 (c.r) * 255f + 0.5f);
				rgb[i + 1] = (byte)(Mathf.Clamp01 (c.g) * 255f + 0.5f);
				rgb[i + 2] = (byte)(Mathf.Clamp01 (c.b) * 255f + 0.5f);
			}
		using (MemoryStream ms = new MemoryStream ()) {
			new ImageWriter ().WriteJpg (rgb, w, h, ColorComponents.RedGreenBlue, ms, quality);
			bytes = ms.ToArray ();
		}
		isDone = true;
	}

	/// <summary>Encodes, for a coroutine to run.</summary>
	public IEnumerator doEncodingAsync ()
	{
		doEncoding ();
		yield break;
	}

	/// <summary>The JPEG file's bytes; null before the encoding is done.</summary>
	public byte[] GetBytes () { return bytes; }

	public void Dispose ()
	{
		texture = null;
		bytes = null;
	}
}

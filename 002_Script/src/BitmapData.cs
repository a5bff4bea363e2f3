/*
 * Copies a texture's size and pixels once, then answers colour lookups from that copy, clamping
 * out-of-range coordinates to the nearest edge.
 */
using UnityEngine;

public class BitmapData
{
	public int height; 
	public int width ; 
	private Color[] pixels;
	public BitmapData(Texture2D texture)
	{
		height   = texture.height; 
		width    = texture.width ; 
		pixels   = texture.GetPixels();
	}
	
	public Color getPixelColor(int x,int y)
	{
		if(x>=width)
			x = width -1;
		if(y>=height)
			y = height -1;
		if(x<0)
			x = 0;
		if(y<0)
			y = 0;
		
		// The pixel array is row-major from the bottom row, so with width 4, (1,2) reads index
		// 2*4+1 = 9.
		return pixels[y*width+x];
	}
}

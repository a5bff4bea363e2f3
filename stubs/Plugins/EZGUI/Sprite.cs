// Stand-in for the EZ GUI plug-in: Sprite, a plain sprite of a set width and height that shows the
// whole texture (or the UVs it is given); everything it does is in SpriteRoot.
public class Sprite : SpriteBase { }

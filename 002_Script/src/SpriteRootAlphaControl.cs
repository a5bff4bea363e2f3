/// <summary>
/// Applies a requested alpha to every child sprite and text while keeping each one's RGB. Each
/// frame, cbCompare copies reqAlpha_ into alpha_ and reports whether they differed. The base Update
/// therefore rewrites colors only on the frame a new reqAlpha_ takes effect.
/// </summary>
public class SpriteRootAlphaControl : SpriteRootAnimControl
{
    public float reqAlpha_ = 1f;
    public float alpha_ = 1f;

    protected override void cbUpdateRoot(SpriteRoot sroot_)
    {
        UnityEngine.Color col = sroot_.Color;
        sroot_.Color = new UnityEngine.Color(col.r, col.g, col.b, alpha_);
    }

    protected override void cbUpdateText(SpriteText stext_)
    {
        UnityEngine.Color col = stext_.Color;
        stext_.Color = new UnityEngine.Color(col.r, col.g, col.b, alpha_);
    }

    protected override bool cbCompare()
    {
        bool notEqualValues = (this.reqAlpha_ != this.alpha_);
        this.alpha_ = this.reqAlpha_;

        return notEqualValues;
    }

}

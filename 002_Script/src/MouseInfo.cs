/// <summary>
/// Tracks the left (index 0) and right (index 1) mouse buttons and turns Unity's held state into
/// one-frame press and release flags. update must run once per frame before the properties are
/// read, because each call compares against the previous frame's held state.
/// </summary>
public class MouseInfo
{
    bool[] org_ = new bool[2];
    bool[] last_ = new bool[2];
    bool[] jst_ = new bool[2];
    bool[] rls_ = new bool[2];

    public MouseInfo() { }

    public void update()
    {
        for (int i = 0; i < 2; ++i)
        {
            last_[i] = org_[i];
            org_[i] = UnityEngine.Input.GetMouseButton(i);
            if (org_[i] && last_[i] != org_[i]) jst_[i] = true;
            else jst_[i] = false;
            if (!org_[i] && last_[i] != org_[i]) rls_[i] = true;
            else rls_[i] = false;
        }
    }

    /** 左クリック判定.
    */
    public bool IsClick { get { return jst_[0]; } }

    /** 左クリックの終了判定.
    */
    public bool IsClickUp { get { return rls_[0]; } }

    /** 右クリック判定.
    */
    public bool IsCancelClick { get { return jst_[1]; } }

    /** 右クリックの終了判定.
    */
    public bool IsCancelClickUp { get { return rls_[1]; } }
}

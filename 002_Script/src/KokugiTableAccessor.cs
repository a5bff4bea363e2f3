/// <summary>
/// Loads the kokugi table from kokugi.json when constructed and adds no lookups of its own.
/// </summary>
public class KokugiTableAccessor : TableAccessorCore
{
    private const string tableFilename_g = "kokugi.json";

    // コンストラクタ
    public KokugiTableAccessor()
    {
        setup();
    }

    // セットアップ
    public void setup()
    {
        reset(tableFilename_g, "kokugi");
    }
}

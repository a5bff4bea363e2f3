/// <summary>
/// Loads the kokugiLevel table from kokugiLevel.json when constructed and adds no lookups of its
/// own.
/// </summary>
public class KokugiLevelTableAccessor : TableAccessorCore
{
    private const string tableFilename_g = "kokugiLevel.json";

    // コンストラクタ
    public KokugiLevelTableAccessor()
    {
        setup();
    }

    // セットアップ
    public void setup()
    {
        reset(tableFilename_g, "kokugiLevel");
    }
}

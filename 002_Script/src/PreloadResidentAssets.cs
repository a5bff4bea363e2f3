/// <summary>
/// Declares an empty class with no members or behaviour.
/// </summary>
public class PreloadResidentAssets
{
}

/// <summary>
/// Where MessageManager puts a new message of a display: Up appends it after the others, Down puts
/// it first.
/// </summary>
public enum BuildDirection
{
	Up,
	Down,
}

/// <summary>
/// A parameterless delegate returning nothing, for callbacks that pass no data.
/// </summary>
public delegate void Callback();

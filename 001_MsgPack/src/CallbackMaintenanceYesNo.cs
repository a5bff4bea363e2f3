/// <summary>
/// One method per answer to the maintenance dialog, each given a string.
/// </summary>
public abstract class CallbackMaintenanceYesNo
{
    public abstract void DidFinishedYes(string str);

    public abstract void DidFinishedNo(string str);
}

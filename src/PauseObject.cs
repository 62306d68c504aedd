/// <summary>
/// Pause token handed out by GameManager.Pause and given back with Unpause.
/// </summary>
public class PauseObject
{
}

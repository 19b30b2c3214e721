/// <summary>
/// Plain C# class, not a component, declaring no members.
/// </summary>
public class FirebaseEventManager
{

}

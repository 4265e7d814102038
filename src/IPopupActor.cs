/// <summary>
/// An empty marker interface: implementing it adds no members to a class.
/// </summary>
public interface IPopupActor
{
}

/// <summary>
/// Marks a selectable unit of the old click-to-move control (TankControl).
/// </summary>
public interface ControlFunction
{
}

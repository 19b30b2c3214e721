/// <summary>
/// A tile that takes part in its owner's attack turn when performance boost is on.
/// </summary>
public interface ILandTileListener
{
    void OnNationAttack();
}

/// <summary>
/// How the simulation scene builds its world when it loads.
/// </summary>
public enum SimStartState
{
    Undefined,
    PlayEmptyMap,
    PlaySave,
    PlayScenario,
    EditScenario,
}

/// <summary>
/// Holds game options as public mutable fields with no logic. A new instance has every boolean from
/// startWars onward switched on, alwaysAnnex, allowRazing and loopingMap off, and allianceSize at
/// 10.
/// </summary>
public class AISettings
{
    public bool alwaysAnnex;
    /// <summary>
    /// Has no initializer, so it starts as Manhattan, the enum's first member with value 0.
    /// </summary>
    public RevoltGenerationType revoltGeneration;
    /// <summary>
    /// Likewise starts as Dynamic, value 0.
    /// </summary>
    public CombatEfficiencyType combatEfficiency;
    public bool allowRazing;
    public bool loopingMap;

    public bool startWars = true;

    public bool createAlliances = true;
    public bool joinAlliances = true;
    public bool leaveAlliances = true;
    public int allianceSize = 10;

    public bool majorBattles = true;
    public bool corePurchases = true;
    public bool donations = true;

    public bool unifications = true;

    public bool revolts = true;
    public bool revoltNewNations = true;
    public bool coresFromRevolts = true;

    public bool createPuppets = true;
    public bool puppetIntegration = true;
    public bool puppetRevolts = true;

    public enum CombatEfficiencyType
    {
        Dynamic,
        Random,
        Progressive,
        Static,
    }

    public enum RevoltGenerationType
    {
        Manhattan,
        Euclidean,
        Random,
        Classic,
    }
}

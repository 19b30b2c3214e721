using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Setting up a built-in scenario package will be easier this way.
/// </summary>
[CreateAssetMenu(fileName = "Default Scenario Package", menuName = "Scenario Package")]
public class SO_ScenarioPackage : ScriptableObject
{
    /// <summary>
    /// Built-in scenarios grouped under a heading each.
    /// </summary>
    public List<ScenarioGroup> scenarioGroups;

    [System.Serializable]
    public struct DefaultScenario
    {
        /// <summary>
        /// Each scenario pairs its text data with its flag texture.
        /// </summary>
        public string name;
        public TextAsset scenario;
        public Texture2D flags;
    }

    [System.Serializable]
    public struct ScenarioGroup
    {
        public string groupName;
        public List <DefaultScenario> scenarios;
    }
}

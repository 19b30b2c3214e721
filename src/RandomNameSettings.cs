using UnityEngine;
using System.Linq;

/// <summary>
/// Serialized so a name package can be stored and edited as data; every array starts empty rather
/// than null.
/// </summary>
[System.Serializable]
public class RandomNameSettings
{
    public string[] firstNames; // First names from the chosen culture(-s)
    public string[] lastNames;
    public string[] fullNames; // First names and last names from the chosen culture(-s), e.g. {"John Smith"}
    public string[] allianceNames;

    public RandomNameSettings()
    {
        firstNames = new string[0];
        lastNames = new string[0];
        fullNames = new string[0];
        allianceNames = new string[0];
    }


    public bool IsTooLongForUI()
    {
        // Any list above 1000 entries counts as too long for the UI, so an editor can avoid
        // listing them.
        return firstNames.Length > 1000 || lastNames.Length > 1000 || fullNames.Length > 1000 || allianceNames.Length > 1000;
    }

    /// <summary>
    /// Sees if the settings package allows to use first/last name or full name use.
    /// </summary>
    /// <returns><c>true</c>, if custom names can be used, <c>false</c> otherwise.</returns>
    public bool CanUseCustomNames()
    {
        // True with full names alone, or with both first and last names; first names without last
        // names are not enough.
        return ((fullNames.Length != 0) || (firstNames.Length != 0 && lastNames.Length != 0)); 
    }


    /// <summary>
    /// Gets a first and last name combination, or one of the preset full names.
    /// </summary>
    /// <returns>The fist last combination.</returns>
    public string GetFistLastCombination()
    {
        // Each first and last name counts twice, e.g. 3 first, 2 last and 4 full names give a roll
        // over 14 with 4 chances for a full name.
        int totalCount = (firstNames.Length + lastNames.Length) * 2;

        // An empty list returns nothing useful here, so check CanUseCustomNames first.
        if (Random.Range(0, totalCount + (fullNames.Length)) >= totalCount)
        {
            // Full name
            return Utils.GetRandom<string>(fullNames);
        }
        else
        {
            // First & last combination
            return Utils.GetRandom<string>(firstNames) + Utils.GetRandom<string>(lastNames);
        }
    }

    /// <summary>
    /// Gets any combination of names, weighted like the first/last combination method.
    /// </summary>
    /// <returns>The any combination.</returns>
    public string GetAnyCombination()
    {
        //All first and last name possibilities are twice as likely as a full name being picked

        string combination = "";

        int totalCount = (firstNames.Length + lastNames.Length) * 2;

        if (Random.Range(0, totalCount + (fullNames.Length)) >= totalCount)
        {
            // Full name
            return Utils.GetRandom<string>(fullNames);
        }
        else
        {
            // 2 names
            bool hasFirstName = Random.Range(-1, firstNames.Length) >= 0 || lastNames.Length == 0;
            // A last name is forced when no first name was drawn, so the result is never empty.
            bool hasLastName = !hasFirstName || Random.Range(-1, lastNames.Length) >= 0;

            if (hasFirstName)
            {
                // Needs a non-empty firstNames; Random.Range(-1, 0) gives -1, so with none it is
                // never reached.
                combination += firstNames[Random.Range(0, firstNames.Length)];
            }
            if (hasLastName)
            {
                string lname = lastNames[Random.Range(0, lastNames.Length)];
                // A last name standing alone gets a capital first letter; it must not be empty or
                // lname[0] throws.
                combination += hasFirstName ? lname : (char.ToUpper(lname[0]) + lname.Substring(1));
            }
        }

        // Underscores in the name lists become spaces in the finished name.
        return combination.Replace("_", " ");
    }
}

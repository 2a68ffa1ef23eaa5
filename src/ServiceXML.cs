using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Lean.Localization;
using UnityEngine;

/// <summary>
/// The game's data from Resources/Data/Items.xml, loaded on first use.
/// </summary>
[XmlRoot("Items")]
public class ServiceXML
{
    private static ServiceXML instance;
    public static ServiceXML Instance
    {
        get
        {
            if (instance == null)
            {
                XmlSerializer serializer = new XmlSerializer(typeof(ServiceXML));
                TextAsset _xml = (TextAsset)ServiceResources.Load("Data/Items");
                instance = serializer.Deserialize(new StringReader(_xml.text)) as ServiceXML;
                instance.LocalizeNames();
            }
            return instance;
        }
    }

    [XmlArray("teams"), XmlArrayItem("item")]
    public List<ItemConfig> teams = new List<ItemConfig>();
    [XmlArray("crazyTeams"), XmlArrayItem("item")]
    public List<ItemConfig> crazyTeams = new List<ItemConfig>();
    [XmlArray("balls"), XmlArrayItem("item")]
    public List<ItemConfig> balls = new List<ItemConfig>();
    [XmlArray("fields"), XmlArrayItem("item")]
    public List<ItemConfig> fields = new List<ItemConfig>();
    [XmlArray("packs"), XmlArrayItem("pack")]
    public List<Pack> packs = new List<Pack>();
    [XmlArray("ccConfigs"), XmlArrayItem("config")]
    public List<CCConfig> ccConfigs = new List<CCConfig>();

    public List<ItemConfig> GetTeams()
    {
        return teams;
    }

    public List<CCConfig> GetAllCCConfigs()
    {
        return ccConfigs;
    }

    /// <summary>
    /// Each config is one level of three stages; stages past the last level stay on it.
    /// </summary>
    public CCConfig GetCCConfigInfo(int stage)
    {
        return ccConfigs[System.Math.Min(stage / 3, ccConfigs.Count - 1)];
    }

    public List<ZombieWave> GetZombieWaves()
    {
        return ZombieWaveContainer.Load("Data/ZombieWaves").configs;
    }

    /// <summary>
    /// Item names are phrases keyed by item id; an id without a phrase keeps its name.
    /// </summary>
    public void LocalizeNames()
    {
        foreach (List<ItemConfig> list in new[] { teams, crazyTeams, balls, fields })
        {
            foreach (ItemConfig item in list)
            {
                string text = LeanLocalization.GetTranslationText(item.id);
                if (!string.IsNullOrEmpty(text))
                {
                    item.name = text;
                }
            }
        }
    }
}

/*
 * Defines the wave schedule read from XML. A container holds waves; each wave holds a buff count,
 * a buff cooldown and a list of packs, each named by a prefab name and a delay. Load turns a text
 * resource into this tree.
 */
using UnityEngine;
using System;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;

[Serializable]
public class ZombieWave
{
    [XmlAttribute("buffs")]
    public int buffCount;
    [XmlAttribute("buffCooldown")]
    public float buffCooldown;
    [XmlArray("packs"), XmlArrayItem("pack")]
    public List<ZombiePack> zombiePacks = new List<ZombiePack>();
}

[Serializable]
public class ZombiePack
{
    [XmlAttribute("prefabName")]
    public string packPrefabName;
    [XmlAttribute("delay")]
    public float delay;
}

public class ZombieWaveContainer
{
    [XmlArray("waves"), XmlArrayItem("wave")]
    public List<ZombieWave> configs = new List<ZombieWave>();

    public static ZombieWaveContainer Load(string path)
    {
        // No XmlRoot is given, so the serializer expects the root element to be named
        // ZombieWaveContainer.
        XmlSerializer serializer = new XmlSerializer(typeof(ZombieWaveContainer));
        // The resource must be a TextAsset. Its XML text is parsed from memory, with no file
        // access.
        TextAsset _xml = (TextAsset)ServiceResources.Load(path);
        return serializer.Deserialize(new StringReader(_xml.text)) as ZombieWaveContainer;
    }
}

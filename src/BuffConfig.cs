/*
 * Defines the XML shape of buff settings and loads it. BuffContainer.Load reads a TextAsset
 * through ServiceResources and deserializes its text. The result is a list of BuffConfig entries,
 * each with a level attribute and three lists for the low, middle and hard groups. Each group
 * holds buff entries with id, place and buff attributes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;

[System.Serializable]
public class BuffConfig {
    /// <summary>
    /// Read from the "level" attribute of each config element.
    /// </summary>
    [XmlAttribute("level")] public int level;

    /// <summary>
    /// Maps to a "type_buff_low" element holding "buffs_low" children, each of which wraps a
    /// "buffs" element of "buff" items; the middle and hard lists follow the same pattern.
    /// </summary>
    [XmlArray("type_buff_low")]
    [XmlArrayItem("buffs_low")]
    public List<TypeBuffConfLow> typeBuffsLow = new List<TypeBuffConfLow>();

    [XmlArray("type_buff_middle")]
    [XmlArrayItem("buffs_middle")]
    public List<TypeBuffConfMiddle> typeBuffsMiddle = new List<TypeBuffConfMiddle>();

    [XmlArray("type_buff_hard")]
    [XmlArrayItem("buffs_hard")]
    public List<TypeBuffConfHard> typeBuffsHard = new List<TypeBuffConfHard>();
}

/// <summary>
/// The low, middle and hard entry classes have the same three attributes; each is a separate type
/// for its own list.
/// </summary>
[System.Serializable]
public class TypeBuffLow {
    [XmlAttribute("id")] public int id;
    [XmlAttribute("place")] public int place;
    [XmlAttribute("buff")] public string buff;
}

[System.Serializable]
public class TypeBuffConfLow {
    [XmlArray("buffs")]
    [XmlArrayItem("buff")]
    public List<TypeBuffLow> typeBuff = new List<TypeBuffLow>();
}

[System.Serializable]
public class TypeBuffMiddle {
    [XmlAttribute("id")] public int id;
    [XmlAttribute("place")] public int place;
    [XmlAttribute("buff")] public string buff;
}

[System.Serializable]
public class TypeBuffConfMiddle {
    [XmlArray("buffs")]
    [XmlArrayItem("buff")]
    public List<TypeBuffMiddle> typeBuff = new List<TypeBuffMiddle>();
}

[System.Serializable]
public class TypeBuffHard {
    [XmlAttribute("id")] public int id;
    [XmlAttribute("place")] public int place;
    [XmlAttribute("buff")] public string buff;
}

[System.Serializable]
public class TypeBuffConfHard {
    [XmlArray("buffs")]
    [XmlArrayItem("buff")]
    public List<TypeBuffHard> typeBuff = new List<TypeBuffHard>();
}

[System.Serializable]
public class BuffContainer {
    [XmlArray("configs")]
    [XmlArrayItem("config")]
    public List<BuffConfig> configs = new List<BuffConfig>();

    /// <summary>
    /// No XmlRoot is declared, so the document's root element must be named BuffContainer. If the
    /// loaded asset is not a TextAsset the cast throws; if it is null, reading .text throws.
    /// Malformed XML makes Deserialize throw.
    /// </summary>
    public static BuffContainer Load(string path) {
        var serializer = new XmlSerializer(typeof(BuffContainer));
        var xmlfile = (TextAsset) ServiceResources.Load(path);
        return serializer.Deserialize(new StringReader(xmlfile.text)) as BuffContainer;
    }
}

using System;
using System.Xml.Serialization;

/// <summary>
/// A team, ball or field on sale; priceType is "coins", "add" (ads to watch) or "money" (a pack).
/// </summary>
[Serializable]
public class ItemConfig
{
    [XmlAttribute("id")] public string id;
    [XmlAttribute("name")] public string name;
    [XmlAttribute("priceType")] public string priceType;
    [XmlAttribute("price")] public int price;
}

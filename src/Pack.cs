/*
 * A pack read from XML: its id and its item ids.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

[Serializable]
public class Pack
{
    [XmlAttribute("id")] public string id;
    [XmlElement("item")] public List<string> items = new List<string>();
}

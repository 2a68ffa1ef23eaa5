using System;
using System.Xml.Serialization;

/// <summary>
/// One Crazy Cup level of three stages: the enemy team and the ball played with.
/// </summary>
[Serializable]
public class CCConfig
{
    [XmlAttribute("teamId")] public string teamId;
    [XmlAttribute("ballId")] public string ballId;
}

/*
 * Holds inspector-set text and image references for one team's display.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[System.Serializable]
public class TeamView : MonoBehaviour 
{
    public TextMeshProUGUI teamName, won, draw, lost, goalDifference, points;
    public Image flag, image;
}

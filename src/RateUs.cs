using UnityEngine;

/// <summary>
/// The rating prompt; CrazyModeLevelSelection opens it and closes it with the back key.
/// </summary>
public class RateUs : MonoBehaviour
{
    public void OpenPanel()
    {
        gameObject.SetActive(true);
    }
}

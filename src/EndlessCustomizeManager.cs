using System.Linq;
using UnityEngine;

public class EndlessCustomizeManager : MonoBehaviour
{
    public static EndlessCustomizeManager instance;

    protected virtual void Awake()
    {
        instance = this;
    }

    // The colored ball preview named after the ball id (null if missing).
    public Sprite GetSpriteBall(string id)
    {
        return ServiceSprites.Instance.GetBallColoredPreviews().FirstOrDefault(s => s.name == id);
    }
}

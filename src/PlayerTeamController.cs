using Spine.Unity;
using UnityEngine;

/// <summary>
/// The player's team: dressed in the team look at start, swiped sideways while scrolling is allowed.
/// </summary>
public class PlayerTeamController : MonoBehaviour
{
    [SerializeField] private float halfWidth = 4f;

    private void Start()
    {
        string team = MainRoot.Instance.gameMode == GAMEMODE.CRAZY
            ? MainRoot.Instance.userConfig.ccPlayerTeamId
            : MainRoot.Instance.userConfig.currentPlayerTeam;
        foreach (Transform child in transform)
        {
            SkeletonAnimation player = child.GetComponent<SkeletonAnimation>();
            if (player != null)
            {
                TeamUniform.ChangePlayerSkin(team, player);
            }
        }
    }

    // A sideways swipe of dx world units (the host's "drag DX").
    public void Drag(float dx)
    {
        if (enabled && GameManagers.instance.isScrollPlayerController)
        {
            Vector3 p = transform.localPosition;
            transform.localPosition = new Vector3(Mathf.Clamp(p.x + dx, -halfWidth, halfWidth), p.y, p.z);
        }
    }
}

/*
 * Sizes the camera for the screen, works out where it stops following the ball, and each physics
 * step reports whether it moves and follows the ball vertically. Start stores that limit in
 * GameManagers.borderCamPos. FixedUpdate publishes the moving state in the static isMovingCamera,
 * which BallController reads to choose Run or Idle, and raises SwitchModeCam only on a change.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    public static bool isMovingCamera;

    float lastPosition;
    private const float defaultHeight = 16.5f;
    private const float defaultWidth = 7.59f;

    float heightSizeFields;

    [SerializeField]
    Transform tutorialWall;

    bool isStopped = true;

    public delegate void SwitchModeCamera(bool isMove);
    public static event SwitchModeCamera SwitchModeCam;

    // Start is called before the first frame update
    void Start()
    {
        // NEWENDLESS and ZOMBIE set no height, so heightSizeFields stays 0.
        if (MainRoot.Instance.gameMode == GAMEMODE.CLASSIC)
        {
            heightSizeFields = 47.5f;
        }
        else if (MainRoot.Instance.gameMode == GAMEMODE.WC)
        {
            heightSizeFields = 60;
        }
        else if (MainRoot.Instance.gameMode == GAMEMODE.CRAZY)
        {
            // For example, levelStage 4 gives 1 and a height of 67. A negative levelStage gives a
            // negative remainder that matches none of the three cases.
            int stageInLevel = MainRoot.Instance.userConfig.levelStage % 3;
            if (stageInLevel == 0)
            {
                heightSizeFields = 48;
            }
            if (stageInLevel == 1)
            {
                heightSizeFields = 67;
            }
            if (stageInLevel == 2)
            {
                heightSizeFields = 86;
            }
        }

        // units is the half-width at the default half-height of 16.5. Below 7.59, the size is
        // raised so the half-width becomes exactly 7.59. At 1080 by 2400, units is 7.425, so
        // orthographicSize becomes about 16.87.
        float units = (defaultHeight * Screen.width / Screen.height);
        if (units < defaultWidth)
        {
            Camera.main.orthographicSize = (Screen.height * defaultWidth) / Screen.width;

            tutorialWall.position = new Vector3(tutorialWall.position.x, -Camera.main.orthographicSize - 0.1f, tutorialWall.position.z);
        }

        // borderCamPos is the field height minus the half-height, so the camera stops before
        // the field's top edge shows, on every screen.
        GameManagers.instance.borderCamPos = heightSizeFields - Camera.main.orthographicSize;
    }

    void FixedUpdate()
    {
        // Movement is judged against the previous step's y with a 0.01 threshold.
        if (Mathf.Abs(lastPosition - transform.position.y) < 0.01f)
        {
            if (!isStopped)
            {
                isStopped = true;
                isMovingCamera = false;

                SwitchModeCam?.Invoke(false);
            }
        }
        else
        {
            if (isStopped)
            {
                isStopped = false;
                isMovingCamera = true;

                SwitchModeCam?.Invoke(true);
            }
        }

        lastPosition = transform.position.y;

        // GetInt returns 0 when the key is missing. In that case the camera snaps to the ball
        // while it is between 0 and borderCamPos.
        if (PlayerPrefs.GetInt("tutor") == 0)
        {
            if (GameManagers.instance.ball.transform.position.y < GameManagers.instance.borderCamPos)
            {
                if (GameManagers.instance.ball.transform.position.y > 0)
                {
                    transform.position = new Vector3(transform.position.x, GameManagers.instance.ball.transform.position.y, -10);
                }
            }
        }
        else
        {
            // Time.deltaTime is the fixed step here, so a step of 0.02 closes 10% of the gap each
            // step.
            if (GameManagers.instance.ball.transform.position.y < GameManagers.instance.borderCamPos)
            {
                if (GameManagers.instance.ball.transform.position.y > -GameManagers.instance.borderCamPos)
                {
                    transform.position = new Vector3(transform.position.x, Mathf.Lerp(transform.position.y, GameManagers.instance.ball.transform.position.y, Time.deltaTime * 5), -10);
                }
            }
        }
    }
}

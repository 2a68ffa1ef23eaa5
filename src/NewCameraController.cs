using DG.Tweening;
using UnityEngine;

/// <summary>
/// The NewEndless camera: moves up one field part after each goal.
/// </summary>
public class NewCameraController : MonoBehaviour
{
    public delegate void MoveGate();

    public static MoveGate moveGate;
    public static bool isMovingCamera;

    [SerializeField] private float partSize = 9.48f;
    [SerializeField] private float moveTime = 1f;

    public void MoveNextPart()
    {
        isMovingCamera = true;
        moveGate?.Invoke();
        transform.DOMoveY(transform.position.y + partSize, moveTime).OnComplete(() => isMovingCamera = false);
    }
}

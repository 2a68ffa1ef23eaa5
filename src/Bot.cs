/*
 * Gives each field bot its Spine animation and collider, and keeps one freeze flag that every bot
 * reads. The flag follows the freeze buff and GameManagers' unfreeze event while the bot is
 * enabled.
 */
using System.Collections;
using Spine.Unity;
using UnityEngine;

/// <summary>
/// Base of the field bots (zombies, keepers): shared components, freeze state and bomb damage.
/// </summary>
public abstract class Bot : MonoBehaviour
{
    /// <summary>
    /// Static, so one freeze covers every bot. GameManagers also sets and clears it.
    /// </summary>
    public static bool isFreeze;

    public SkeletonAnimation anim;
    public BoxCollider2D coll;
    public bool isMoving;
    public float scaleBot;

    protected virtual void Awake()
    {
        if (anim == null)
        {
            anim = GetComponent<SkeletonAnimation>();
        }

        // Unlike anim, the collider is always looked up, which replaces any value set in the
        // inspector.
        coll = GetComponent<BoxCollider2D>();
    }

    // The facing sign is applied to this size by the subclasses.
    protected virtual void Start()
    {
        scaleBot = Mathf.Abs(transform.localScale.x);
    }

    protected virtual void OnEnable()
    {
        // These handlers are subscribed only while the bot is enabled, so a disabled bot's
        // handlers are not called.
        FreezeBuff.freezeBuffCollision += Freeze;
        GameManagers.UnFreezed += UnFreeze;
        Bomb.bombDamage += BombDamage;
    }

    protected virtual void OnDisable()
    {
        FreezeBuff.freezeBuffCollision -= Freeze;
        GameManagers.UnFreezed -= UnFreeze;
        Bomb.bombDamage -= BombDamage;
    }

    protected virtual void Freeze()
    {
        isFreeze = true;
    }

    protected virtual void UnFreeze()
    {
        isFreeze = false;
    }

    protected virtual void OnTriggerEnter2D(Collider2D other)
    {
    }

    protected virtual void BombDamage(GameObject go)
    {
    }

    protected abstract void Moving();

    protected abstract IEnumerator Pass(GameObject obj);
}

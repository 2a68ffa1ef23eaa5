/*
 * Gives a breakable obstacle hit points and Spine animations: each SetCollision call plays "Hit"
 * and lowers health, or, once health is already zero, turns off the collider and destroys the
 * object when "Broken" completes.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

public class DestroyableObstacle : MonoBehaviour
{
    public delegate void FreezeBuffCollision();
    public static FreezeBuffCollision freezeBuffCollision;

    private SkeletonAnimation anim;
    private BoxCollider2D boxCollider;
    public int health = 1;
    public int size;

    void Start()
    {
        anim = GetComponent<SkeletonAnimation>();
        boxCollider = GetComponent<BoxCollider2D>();
        anim.state.SetAnimation(0, "Appearance", false);
    }
    public void SetCollision()
    {
        // Health is tested before the decrement, so with health 1 the object breaks on the second
        // call.
        if (health == 0)
        {
            boxCollider.enabled = false;
            anim.state.SetAnimation(0, "Broken", false).Complete += (TrackEntry a) =>
            {
                Destroy(gameObject);
            };
        }
        else 
        {
            anim.state.SetAnimation(0, "Hit", false);
        }
        AkSoundEngine.PostEvent("Play_BoxCollision", this.gameObject);
        health--;
    }
}

/*
 * Drives a Spine-animated bystander. In Awake it applies a skin through ZombieSkin and starts the
 * looping PeopleIdle animation, then switches on its mesh 0.2 s later. Public methods switch it to
 * the looping scared animation, back to idle, or to the one-shot death animation.
 */
using Spine;
using UnityEngine;
using UnityEngine.Experimental.Rendering;
using UnityEngine.Rendering;
using Spine.Unity;

public class PeopleIdle: MonoBehaviour
{
    private MeshRenderer rend;

    public SkeletonAnimation anim;
    public string skin;
    
    private void Awake()
    {
        rend = GetComponent<MeshRenderer>();
        
        // anim must already be assigned, because Awake uses it straight away for both the skin and
        // the idle animation.
        ZombieSkin.ChangeZombieSkin(skin, anim);

        StartCoroutine(DelayView());
        SetIdleAnimation();
    }


    private System.Collections.IEnumerator DelayView()
    {
        yield return new WaitForSeconds(0.2f);
        rend.enabled = true;
    }

    public void SetScareAnimation()
    {
        anim.state.SetAnimation(0,"PeopleScared",true);
    } 
    
    public void SetIdleAnimation()
    {
        anim.state.SetAnimation(0,"PeopleIdle",true);
    }

    public void SetDeathAnimation()
    {
        anim.state.SetAnimation(0, "PeopleDeath", false).Complete += delegate
        {
        };
    }
}

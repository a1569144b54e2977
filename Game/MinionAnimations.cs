using System;

/// <summary>
/// Plays one of three clips chosen by currentAnimation: 0 walk, 1 idle, 2 attack. Any other value
/// leaves the clip that was last crossfaded playing.
/// </summary>
[Serializable]
public class MinionAnimations : UnityEngine.MonoBehaviour
{
    public int currentAnimation = 0;
    public float walkAnimSpeed = 1;
    public float idleAnimSpeed = 1;
    public float attackAnimSpeed = 1;
    private bool attack;

    public virtual void Start ()
    {
		// set the animation speeds
        animation["walk"].speed = walkAnimSpeed;
        animation["idle"].speed = idleAnimSpeed;
        animation["attack"].speed = attackAnimSpeed;
	}
	
	public virtual void Update ()
    {
		// if current animation type - walking crossfade to walking animation
        if(currentAnimation == 0)
        {
            animation.CrossFade("walk");    
        }
        // if current animation type - idle crossfade to idle animation
        else if(currentAnimation == 1)
        {
            animation.CrossFade("idle");  
        }
        // if current animation type - attacking crossfade to attack animation
        else if(currentAnimation == 2)
        {
            if(attack)
            {
                // Once the attack clip has run past its end, fall back to idle, so an attack plays
                // only once per attackAnim call.
                if(animation["attack"].normalizedTime > 1)
                {
                    attack = false;
                    currentAnimation = 1;
                }
                animation.CrossFade("attack");
            }
        }
	}
    // set current animation to walk
    public virtual void startWalkingAnim() { currentAnimation = 0; }
    // set current animation to idle
    public virtual void stopWalkingAnim() { currentAnimation = 1; }
    // set current animation to attack
    public virtual void attackAnim()
    {
        currentAnimation = 2;
        // Rewinds only a finished clip, so calling this again in the middle of an attack does not
        // restart it.
        if(animation["attack"].normalizedTime > 1)
            animation["attack"].normalizedTime = 0;
        attack = true;
    }
}

/*
 * Plays a looping idle animation and an additive shot animation on layer 10. When Tower sends
 * shotAnim, currentAnimation becomes 1, and Update plays the shot until its normalizedTime passes
 * 1, then returns to idle.
 */
using UnityEngine;

public class TowerAnimations : MonoBehaviour {
	
	public int currentAnimation;
//	0 - "idle"
//	1 - "shot"
	
	private bool shot;
	
	void Start() {
		animation["idle"].speed = 1.0f;
		animation["shot"].speed = 1.0f;
		
		animation["shot"].blendMode = AnimationBlendMode.Additive;
		animation["shot"].layer = 10;
	}
	
	// Update is called once per frame
	void Update () {
		if (currentAnimation == 0) {
			animation.CrossFade("idle");
			animation["shot"].enabled = false;
		}
		else if (currentAnimation == 1 && shot) {
			if (animation["shot"].normalizedTime > 1) {
				shot = false;
				currentAnimation = 0;
			}
			animation.CrossFade("shot");
			animation["shot"].enabled = true;
		}
	}
	
	public void idleAnim() {
		currentAnimation = 0;
	}
	
	public void shotAnim() {
		currentAnimation = 1;
		// A finished shot is rewound to 0 so that a new shot starts from the beginning.
		if (animation["shot"].normalizedTime > 1) {
			animation["shot"].normalizedTime = 0;
			animation["shot"].enabled = false;
		}
		shot = true;
	}
}

// Stand-in for the 2D Toolkit (tk2d) asset: only the members the scripts call. Nothing is drawn.
using System;
using System.Collections;
using UnityEngine;

public class tk2dSprite : MonoBehaviour {
	public string spriteName;

	public void SetSprite(string name) {
		spriteName = name;
	}
}

public class tk2dUIToggleButton : MonoBehaviour {
	public bool IsOn;
}

public class tk2dSpriteAnimationClip {
	public float duration;
}

public class tk2dSpriteAnimator : MonoBehaviour {
	public tk2dSpriteAnimationClip DefaultClip;
	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;

	// Plays the one clip; when its time is up it tells AnimationCompleted.
	public void Play() {
		StartCoroutine(PlayClip());
	}

	IEnumerator PlayClip() {
		yield return new WaitForSeconds(DefaultClip.duration);
		if(AnimationCompleted!=null) {
			AnimationCompleted(this, DefaultClip);
		}
	}
}

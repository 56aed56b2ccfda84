/*
 * Plays a one-shot sprite effect. The caller sets an animation object or name and a loop flag
 * before Start runs. Start plays the object if one was given, otherwise the named animation, and
 * destroys the effect if that name does not exist. Unless looping, Update destroys the effect once
 * its animation reports a loop.
 */
using UnityEngine;

public class FXController : MonoBehaviour {
  private SpriteAnimator animator;
  private bool started = false;
  private string effectAnimName;
  private bool loops;
  private SpriteAnimator.VeldetoAnimation effectAnimation;
  
  // Use this for initialization
  void Start () {
    animator = GetComponent<SpriteAnimator>();
    started = true;
    if(effectAnimation != null){
      animator.Play(effectAnimation, true);
    } else if(effectAnimName.Length > 0){
      if(animator.GetDoesAnimExist(effectAnimName)){
	animator.Play(effectAnimName, true);
      } else {
	print("Effect animation " + effectAnimName + " doesn't exist!");
	Destroy(this.gameObject);
      }
    }
  }

  public void SetDoesLoop(bool val){
    loops = val;
  }

  public void SetAnimation(string anim){
    effectAnimName = anim;
  }
  
  public void SetAnimation(SpriteAnimator.VeldetoAnimation anim){
    effectAnimation = anim;
  }

  // Update is called once per frame
  void Update () {
    // started keeps Update from using the animator before Start has fetched it.
    if(started && animator.GetDidLoop() && !loops){
      DestroyObject(this.gameObject);
    }
  }
}

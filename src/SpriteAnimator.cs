using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

//This class is used for animating user sprite animations that are based off sprite sheets split into a single row of equal width frames ending in ' _N ' where N is the frame number
//The script should be attached to a sprite renderer with a default sprite matching the first frame

public class SpriteAnimator: MonoBehaviour {
	
	/// <summary>
	/// One named frame sequence; frameRate 30 means each frame lasts 1/30 s, and a frameRate of
	/// zero freezes playback on frame 0.
	/// </summary>
	[System.Serializable]
	public class VeldetoAnimation {
		public string name;
		public Sprite[] frames;
		public float frameRate = 30; //determines how many frames to advance to per second
	}
	
	/// <summary>
	/// Pending animation stored by index into animations, so it stays valid only while that array
	/// is unchanged after Init.
	/// </summary>
	public class QueudAnimation {
		public bool looping;
		public int animationIndex = -1;
	}
	
	[SerializeField]
	public List<string> referencedAtlases = new List<string>();
	
	public VeldetoAnimation[] animations = new VeldetoAnimation[0];
	
	public string currentAnimationName; //defaults to None, used to pick which animation to start off with and should be updated to stay in sync and set the animation at startup
	
	private string playingAnimation; //current animation that we are playing
	private Dictionary<string, int> indexLookup; //holds the indexes of animations to make them faster to look up
	private VeldetoAnimation currentAnimation; //pointer to the current animation so don't have to keep checking animations array
	private int frame;
	private int numFrames;
	private float timer;
	private bool looping;
	private bool didLoop;
	private bool paused;
	private bool reverse;
	private SpriteRenderer srenderer; //quick pointer so don't have to keep calling get component
	private Image uiImage;
	private Queue<QueudAnimation> animationQueue; //a queue of animations to play when currently playing animation is done
    private bool ignoreTimescale;

    private float[] spriteEffects;

	private bool inited;
	public bool IsInited() { return inited; }
	public void Start() { if (!inited) Init(); }
	/// <summary>
	/// Builds the lowercase name lookup, so duplicate names (even differing only in case) make
	/// Dictionary.Add throw. A null name also throws here.
	/// </summary>
	public void Init() {
		inited = true;
		//convert the animation array to a dictionary for easy lookup
		indexLookup = new Dictionary<string, int>();
		for (int i = 0; i < animations.Length; i++) {
			indexLookup.Add(animations[i].name.ToLower(), i);
		}

		animationQueue = new Queue<QueudAnimation>();
		// Only one target is driven: the SpriteRenderer wins when both it and an Image are
		// present.
		srenderer = GetComponent<SpriteRenderer>();
		uiImage = GetComponent<Image>();
		currentAnimation = null;
		frame = 0;
		numFrames = 1;
		timer = 0.0f;
		didLoop = false;
		looping = true;
		paused = true;
		reverse = false;

		//Create the array with enough room for all the sprite effect types
		spriteEffects = new float[(int)SpriteEffect.Total];
		//Set all the effects to invalid (negative) timer values indicating they aren't active
		ClearEffects();

		// Starts the animation named in the inspector; an unknown name only prints a message and
		// leaves the animator paused with no current animation.
		if (currentAnimationName.Length > 0) {
			Play(currentAnimationName);
		}

	}

	public void Awake() {
	}

	//animation commands
	//If second param is true, animation is set to loop
	public void Play(string name, bool shouldLoop = true) {
		int index = GetAnimationIndex(name);
		//if the animation name exists in the index lookup
		if (index >= 0) {
			// A direct Play discards anything queued, so queued follow-ups only run after
			// animations started by SetAnimation from the queue itself.
			animationQueue.Clear();
			SetAnimation(animations[index], shouldLoop);
		} else {
			print("Couldn't find anim! " + name);
			print("in object " + gameObject);
		}

	}


	public bool GetDoesAnimExist(string name) {
		int index = GetAnimationIndex(name);
		//if the animation name exists in the index lookup
		return (index >= 0);
	}
	
	//Instead of using a name string, you can just keep a pointer to the current animation object
	public void Play(VeldetoAnimation anim, bool shouldLoop = true) {
		SetAnimation(anim, shouldLoop);
	}
	
	/// <summary>
	/// An animation with no frames throws on the frames[frame] access.
	/// </summary>
	private void SetAnimation(VeldetoAnimation anim, bool shouldLoop = true) {
		currentAnimation = anim; //set to the newly requested animation
		playingAnimation = anim.name.ToLower();
		numFrames = currentAnimation.frames.Length; //store the total number of frames (just a convienence)
		timer = 0; //reset the timer
		frame = 0;
		// Reverse starts on the last frame; a 4-frame animation starts on index 3.
		if (reverse) {
			frame = (numFrames - 1);
		}
		SetCurrentSprite(currentAnimation.frames[frame]); //set the sprite to the first frame
		paused = false;
		looping = shouldLoop;
		didLoop = false;
	}
	
	public void QueueAnimation(string name, bool shouldLoop = true) {
		int index = GetAnimationIndex(name);
		//if the animation name exists in the index lookup
		if (index >= 0) {
			QueudAnimation newAnim = new QueudAnimation();
			newAnim.animationIndex = index;
			newAnim.looping = shouldLoop;
			animationQueue.Enqueue(newAnim);

			// One that has looped already ends with its current cycle; a finished one is paused, so
			// it resumes to reach the queue.
			if (didLoop && looping) {
				timer %= numFrames / currentAnimation.frameRate;
				didLoop = false;
			} else if (didLoop) {
				paused = false;
			}

			//set looping to false so the current animation ends and will switch to the new queue anim
			looping = false;
		}
	}
	
	public void SetPaused(bool doPause) {
		paused = doPause;
	}
	
	public bool GetIsPaused() { return paused; }

    public void SetIgnoresTimescale(bool val)
    {
        ignoreTimescale = val;
    }

    public bool GetIgnoresTimescale()
    {
        return ignoreTimescale;
    }

    /// <summary>
    /// Clamping means frame 10 on a 4-frame animation shows index 3. Only the sprite changes; the
    /// next Update recomputes the frame from the timer.
    /// </summary>
    public void SetFrame(int frame) {
		//clamp the frame to the min or max so we can't choose an invalid frame
		frame = Mathf.Clamp(frame, 0, currentAnimation.frames.Length-1);
		//set the desired frame sprite
		SetCurrentSprite(currentAnimation.frames[frame]);
	}

	/// <summary>
	/// Lazily initialises so lookups work even when called before Start. The match is
	/// case-insensitive.
	/// </summary>
	public int GetAnimationIndex(string name) {
		if (!inited) Init();

		if (indexLookup.ContainsKey(name.ToLower())) {
			return indexLookup[name.ToLower()];
		} else {
			return -1;
		}
	}

	public bool GetDidLoop() {
		return didLoop;
	}
	
	public int GetCurrentFrameIndex() {
		return frame;
	}
	
	/// <summary>
	/// An unknown name gives index -1 and the array access throws, as in the other name-based
	/// getters below.
	/// </summary>
	public Sprite GetFrameSprite(string animation, int frame) {
		int animIndex = GetAnimationIndex(animation);
		return animations[animIndex].frames[frame];
	}
	
	public float GetFrameSpriteWidth(string animation, int frame) {
		int animIndex = GetAnimationIndex(animation);
		return animations[animIndex].frames[frame].bounds.size.x;
	}
	
	public float GetFrameSpriteHeight(string animation, int frame) {
		int animIndex = GetAnimationIndex(animation);
		return animations[animIndex].frames[frame].bounds.size.y;
	}
	
	public string GetCurrentAnimation() {
		return playingAnimation;
	}
	
	public Sprite	GetCurrentFrameSprite() {
		if (srenderer) {
			return srenderer.sprite;
		} else if (uiImage) {
			return uiImage.sprite;
		}
		return null;
	}
	
	public float GetAnimationTimerValue() {
		return timer;
	}

	//Gets the timer value since the current frame started based off overall animation timer
	public float GetFrameTimerValue() {
		// Subtracts the start time of the current frame, counted from the timer as Update does; at
		// 10 fps with timer 0.25 this gives 0.05.
		return (timer - (((int)(timer * currentAnimation.frameRate)) * (1.0f / currentAnimation.frameRate)));
	}

	public void OverrideAnimationTimer(float time) {
		timer = time;
	}

	public void Update () {
		//if currentAnimationName isn't none and it doesn't equal the currentAnimation we are playing, play the animation
		if (currentAnimationName.Length > 0 && playingAnimation != currentAnimationName.ToLower()) {
			Play(currentAnimationName, true);
		}

		if (!paused) {
            if (ignoreTimescale)
            {
                timer += Time.unscaledDeltaTime;
            }
            else
            {
                timer += Time.deltaTime;
            }
			// The frame comes from total elapsed time rather than per-step increments, so long
			// frames skip ahead instead of lagging. At 12 fps and timer 0.5 this gives frame 6.
			frame = (int)(timer * currentAnimation.frameRate); // the frame we want to be at
			// Marks a loop once the raw count reaches the length; it stays true until the next
			// SetAnimation, or QueueAnimation on a looping one.
			if (frame >= numFrames) {
				didLoop = true;
			}
			frame %= numFrames;
			if (reverse) {
				frame = (currentAnimation.frames.Length - 1) - frame;
			}
			
			if (didLoop && !looping) {
				if (animationQueue.Count > 0) {
					QueudAnimation anim = animationQueue.Dequeue();
					//anim.looping should be the looping setting, but if we still have stuff in the queue, we want to stop playing, so we want looping to be false in the case that our set loop is true
					bool shouldLoop = anim.looping && (animationQueue.Count == 0);
					SetAnimation(animations[anim.animationIndex], shouldLoop);
				} else {
					SetPaused(true);
					// Holds on the last frame shown, index 0 when reversed.
					frame = reverse ? 0 : numFrames-1; // go back down one frame so we don't render outside of our animation
				}
			}
			SetCurrentSprite(currentAnimation.frames[frame]);
		}
		
	}

	private void SetCurrentSprite(Sprite sprite) {
		if (srenderer) {
			srenderer.sprite = sprite;
		} else if (uiImage) {
			uiImage.sprite = sprite;
		}
	}

	public void		SetHidden(bool hidden) {
		if (srenderer) {
			srenderer.enabled = !hidden;
		} else if (uiImage) {
			uiImage.enabled = !hidden;
		}
	}

	public bool		GetHidden() {
		if (srenderer) {
			return !srenderer.enabled;
		}

		if (uiImage) {
			return !uiImage.enabled;
		}
		return false;
	}

	/// <summary>
	/// Takes effect on the next Update, which mirrors the frame index; it does not rewind the
	/// timer.
	/// </summary>
	public void		SetReversed(bool val) {
		if (val != reverse) {
			reverse = val;
		}
	}

	public VeldetoAnimation GetAnimationFromName(string animName) {
		int index = GetAnimationIndex(animName);
		return animations[index];
	}

	public SpriteRenderer GetSpriteRenderer() {
		if (srenderer == null) srenderer = GetComponent<SpriteRenderer>();
		return srenderer;
	}


    public void ClearEffects()
    {
        for (int i = 0; i < (int)(SpriteEffect.Total); i++)
        {
            RemoveEffect((SpriteEffect)i);
        }
    }


    /// <summary>
    /// Activating an already active effect leaves its timer running rather than restarting it.
    /// </summary>
    public void SetEffect(SpriteEffect _effect)
    {
        //If the timer value is negative, it's considered not active, so turn it into a valid timer
        if (spriteEffects[(int)_effect] < 0.0f)
        {
            spriteEffects[(int)_effect] = 0.0f;
        }

    }

    public void RemoveEffect(SpriteEffect _effect)
    {
        //Negative values indiciate an inactive effect
        spriteEffects[(int)_effect] = -1.0f;
    }

    /// <summary>
    /// Timers only advance when the caller passes time in here; nothing in Update does it.
    /// </summary>
    public void UpdateEffects(float _deltaTime)
    {
        for (int i = 0; i < (int)(SpriteEffect.Total); i++)
        {
            //Advance timer as long as the effect is active
            if (spriteEffects[i] >= 0.0)
            {
                spriteEffects[i] += _deltaTime;
            }
        }
    }


    /// <summary>
    /// Active effect colours are averaged. With none active, the tint resets to white, which
    /// overwrites any colour set elsewhere.
    /// </summary>
    public void ApplyEffects()
    {
        int effectCount = 0;
        float r = 0, g = 0, b = 0, a = 0;
        for (int i = 0; i < (int)(SpriteEffect.Total); i++)
        {
            if (spriteEffects[i] >= 0.0f)
            {
                ++effectCount;
                Color effectColor = ApplyEffect((SpriteEffect)i);
                r += effectColor.r;
                g += effectColor.g;
                b += effectColor.b;
                a += effectColor.a;
            }
        }

        //If we had a color for this frame, apply it.
        if (effectCount == 0)
        {
            if (srenderer)
            {
                srenderer.color = new Color(1, 1, 1, 1);
            }
            else if (uiImage)
            {
                uiImage.color = new Color(1, 1, 1, 1);
            }
        }
        else
        {
            if (srenderer)
            {
                srenderer.color = new Color(r / effectCount, g / effectCount, b / effectCount, a / effectCount);
            }
            else if (uiImage)
            {
                uiImage.color = new Color(r / effectCount, g / effectCount, b / effectCount, a / effectCount);
            }
        }


    }

    public Color ApplyEffect(SpriteEffect _effect)
    {

        float spriteEffect = spriteEffects[(int)_effect];
        Color effectColor = new Color(1, 1, 1, 1);
        if (_effect == SpriteEffect.PulseYellow)
        {
            // The multiplier is the pulse speed in radians per second, so 30 gives a cycle of
            // about 0.21 s.
            float intensity = Mathf.Sin(spriteEffect * 30);
            //Basically an abs, but this makes it a smooth pulse
            intensity = (intensity + 1) / 2;

            //Scale it from 0.25 to 1, to yellow
            effectColor.r = 0.25f + intensity * 0.75f;
            effectColor.g = 0.25f + intensity * 0.75f;
            effectColor.b = 0.25f;
        }
        else if (_effect == SpriteEffect.PulseRed)
        {
            //Sin wave again to simulate a throbbing effect
            float intensity = Mathf.Sin(spriteEffect * 10);
            //Basically an abs, but this makes it a smooth pulse
            intensity = (intensity + 1) / 2;

            effectColor.r = 1.0f;
            effectColor.g = 1.0f * intensity;
            effectColor.b = 1.0f * intensity;
        }
        else if (_effect == SpriteEffect.PulsePurple)
        {
            //More sin wave for throbbing
            float intensity = Mathf.Sin(spriteEffect * 20);
            //Basically an abs, but this makes it a smooth pulse
            intensity = (intensity + 1) / 2;

            effectColor.r = 1.0f;
            effectColor.g = intensity * 0.5f;
            effectColor.b = 1.0f;
        }
        else if (_effect == SpriteEffect.ChargeBlue)
        {
            // ChargeBlue fades linearly to pure blue over one second and then holds; at 0.5 s red
            // and green are 0.5.
            float maxTime = 1.0f;
            if (spriteEffect > maxTime)
            {
                spriteEffect = maxTime;
            }
            float delta = spriteEffect / maxTime;

            effectColor.r = 1 - 1.0f * delta;
            effectColor.g = 1 - 1.0f * delta;
            effectColor.b = 1;

        }
        else if (_effect == SpriteEffect.FlashBlue)
        {
            //More sin wave for throbbing
            float intensity = Mathf.Sin(spriteEffect * 30);
            //Basically an abs, but this makes it a smooth pulse
            intensity = (intensity + 1) / 2;

            //Turn it a bluish green for the color
            effectColor.r = 0.25f + intensity * 0.75f;
            effectColor.g = 0.25f + intensity * 0.75f;
            effectColor.b = 1.0f;
        }
        return effectColor;
    }


}

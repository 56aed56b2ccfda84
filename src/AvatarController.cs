/*
 * Runs one fighter's state machine. StartMove maps a battle move to a state, and Update runs that
 * state's entry step on the frame its timer is zero, then returns to Idle once the animation
 * reports a loop. Punch and kick go through DoAttack, which snaps next to the enemy and calls the
 * enemy's OnHitByAttack; there block health soaks damage before health does. The two controllers
 * hold each other through SetEnemy and share dodge state: a fighter whose enemy dodged misses its
 * attacks until OnComboDone ends the dodge. Every frame pushes block, health and special values to
 * the HUD.
 */
using UnityEngine;

public class AvatarController : MonoBehaviour
{
  public enum AvatarState{
		Idle,
		Punch,
		Kick,
		SpecialAttack,
		GainSpecial,
		Dodging,
		Block,
		Hit,
		Dead,
		Win
  };

  /// <summary>
  /// Sorting orders swapped by OnComboStart and OnComboDone so the fighter acting in a combo draws
  /// above the other.
  /// </summary>
  private static int IDLE_ORDERINLAYER = 1;
  private static int ACTIVE_ORDERINLAYER = 2;
  private static float ATTACK_MOVE_AMOUNT = 2;
  /// <summary>
  /// Gap kept to the enemy: DoAttack places the attacker this far in front of it, and a dodge moves
  /// the dodger this far past it.
  /// </summary>
  private static float ATTACK_SEPERATION = 4;
  private static float BLOCK_MOVE_AMOUNT = 1;
  private static float HIT_PAUSE_TIME = 0.1f;
  /// <summary>
  /// The HUD shows health as a fraction of this, e.g. 15 / 20 = 0.75.
  /// </summary>
  private static int STARTING_HEALTH = 20;
  /// <summary>
  /// IsSpecialReady needs at least this much; AddSpecialValue does not cap the meter.
  /// </summary>
  public static int SPECIAL_METER_CAPACITY = 5;
  /// <summary>
  /// AddBlockHealth clamps block health to this.
  /// </summary>
  public static int MAX_BLOCKS = 10;

  private AvatarState mState;
  private AvatarState mLastState;
  private SpriteAnimator mAnimator;
  private Flippable mFlippable;
  private AvatarController mEnemy;
  private BattleHud mHud;
  private SpriteRenderer mRenderer;
  public ParticleSystem mParticleSystem;
	
  private SpriteAnimator mGameOverAnimator;

  private int mHealth;
  private int mBlockHealth;
  private int mSpecialValue;

  /// <summary>
  /// Set on the fighter whose enemy dodged; while set, its attacks and special ticks skip the
  /// enemy, and its own block health is not used when it is hit.
  /// </summary>
  private bool mIsDodged;
  private int mPlayerIndex;
	
  /// <summary>
  /// Seconds in the current state; zero marks the first frame, where each state's one-time entry
  /// work runs.
  /// </summary>
  private float mStateTimer;
  /// <summary>
  /// Its parity picks the first or second animation variant, and punch and kick share it, so a kick
  /// right after a punch plays kicktwo_.
  /// </summary>
  private int mAttackCount;
  private int mHitCount;
  /// <summary>
  /// Accumulates during specialtwo_ and deals one damage each time it passes 0.15 seconds.
  /// </summary>
  private float mSpecialAttackTimeSinceDamage;

  /// <summary>
  /// Set by DoAttack and the special; OnComboDone only ends a dodge when it is true.
  /// </summary>
  private bool mDidAttackThisCombo;

  private bool mDidWin;

  private Vector2 mStartPosition;
  private Board mBoard;
  
  // Use this for initialization
  void Start ()
  {
    // Needs child objects "Sprite" and "GameOver" and a "BattleHud" child under the main camera.
    mAnimator = transform.Find("Sprite").GetComponent<SpriteAnimator>();
    mRenderer = transform.Find("Sprite").GetComponent<SpriteRenderer>();
    mFlippable = GetComponent<Flippable>();
    mHud = Camera.main.transform.Find("BattleHud").GetComponent<BattleHud>();
    mGameOverAnimator = transform.Find("GameOver").GetComponent<SpriteAnimator>();
    mParticleSystem.Pause ();
    mStartPosition = transform.position;
    // Unparenting leaves the win/lose banner where it is when the avatar moves.
    mGameOverAnimator.transform.parent = null;
  }

  /// <summary>
  /// Restores full health, empty block and meter, and the position captured in Start.
  /// </summary>
  public void StartMatch(){
    mState = AvatarState.Idle;
    mLastState = AvatarState.Idle;
    mStateTimer = 0;
    mAttackCount = 0;
    mHitCount = 0;
    transform.position = mStartPosition;
    mBlockHealth = 0;
    mSpecialValue = 0;
    mSpecialAttackTimeSinceDamage = 0;
    mHealth = STARTING_HEALTH;
    mIsDodged = false;
    mGameOverAnimator.SetHidden(true);
  }

  public void SetBoard(Board _board){
    mBoard = _board;
  }
  
  // Update is called once per frame
  void Update ()
  {
    if(mPlayerIndex == 0){
      Vector3 pos = transform.position;
      pos.z = 1;
      transform.position = pos;
    }

    // Captured so the timer only advances when the state did not change this frame; a change
    // resets it to zero, which makes the new state's entry step run next frame.
    AvatarState startState = mState;
    if(mState == AvatarState.Idle){
      if(mStateTimer == 0){
	mAnimator.Play("idle_", true);
      }
    } else if(mState == AvatarState.Punch){
      if(mStateTimer == 0){
	string anim = "punch_";
	// mAttackCount 0 plays punch_, 1 plays punchtwo_, 2 plays punch_ again.
	if(mAttackCount % 2 == 1){
	  anim = "punchtwo_";
	}
	mAnimator.Play(anim, false);
	// Damage and repositioning happen on the first frame, before the animation plays out.
	DoAttack();
	mAttackCount++;
      }
      if(mAnimator.GetDidLoop()){
	ChangeState(AvatarState.Idle);
      }
      
    } else if(mState == AvatarState.Kick){
      if(mStateTimer == 0){
	string anim = "kick_";
	if(mAttackCount % 2 == 1){
	  anim = "kicktwo_";
	}
	mAnimator.Play(anim, false);
	DoAttack();
	mAttackCount++;
      }
      if(mAnimator.GetDidLoop()){
	ChangeState(AvatarState.Idle);
      }
    } else if(mState == AvatarState.Hit){
      if(mStateTimer == 0){
	Audio.playSoundRandom("punch1", 5, 1.0f);
	string anim = "hit_";
	if(mHitCount % 2 == 1){
	  anim = "hittwo_";
	}
	mAnimator.Play(anim, false);
	mHitCount++;
      }
      if(mAnimator.GetDidLoop()){
	ChangeState(AvatarState.Idle);
      }
    } else if(mState == AvatarState.Dodging)	{
      if(mStateTimer == 0){
	mAnimator.Play("dodge_", false);
	Vector3 newPos = transform.position;
	// Lands on the enemy's far side in the dodger's facing direction: facing value 1 with the
	// enemy at x 3 puts the dodger at x 7, then Flip turns it back.
	newPos.x = mEnemy.transform.position.x + mFlippable.GetFacingX() * ATTACK_SEPERATION;
	transform.position = newPos;
	mFlippable.Flip();
	// A fighter that is itself dodged spends its dodge clearing that instead of dodging the enemy.
	if(mIsDodged){
	  EndDodge();
	} else {
	  mEnemy.OnDodged();
	}
      }
      if(mAnimator.GetDidLoop()){
	ChangeState(AvatarState.Idle);
      }
    } else if(mState == AvatarState.GainSpecial){
      if(mStateTimer == 0){
	mAnimator.Play("specialgather_", false);
      }
      if(mAnimator.GetDidLoop()){
	// A full meter after gathering chains straight into the special attack.
	if(IsSpecialReady()){
	  ChangeState(AvatarState.SpecialAttack);
	} else{
	  ChangeState(AvatarState.Idle);
	}
      }
    } else if(mState == AvatarState.SpecialAttack){
      if(mStateTimer == 0){
	Audio.playSound("laser1", 0, 1.0f);
	mAnimator.Play("specialone_", true);
	mAnimator.QueueAnimation("specialtwo_", false);
	// Launching empties the meter and restarts the damage tick clock.
	mSpecialValue = 0;
	mSpecialAttackTimeSinceDamage = 0;
	mDidAttackThisCombo = true;
      }
      // Damage only ticks during the second animation, as unblockable hits without knockback.
      if(mAnimator.GetCurrentAnimation() == "specialtwo_"){
	mSpecialAttackTimeSinceDamage += Time.deltaTime;
	if(mSpecialAttackTimeSinceDamage > 0.15){
	  mSpecialAttackTimeSinceDamage = 0;
	  if(!mIsDodged){
	    mEnemy.OnHitByAttack(1, false, false);
	  }
	}
	if(mAnimator.GetDidLoop()){
	  ChangeState(AvatarState.Idle);
	}
      }
    } else if(mState == AvatarState.Block){
      if(mStateTimer == 0){
	Audio.playSound ("shieldHit", 0, 1.0f);
	mAnimator.Play("block_", false);
      }
      if(mAnimator.GetDidLoop()){
	ChangeState(AvatarState.Idle);
      }
    } else if(mState == AvatarState.Win){
      if(mStateTimer == 0){
	mAnimator.Play("victorystart_", true);
	mAnimator.QueueAnimation("victoryloop_", true);
      }
    } else if(mState == AvatarState.Dead){
      if(mStateTimer == 0){
	mAnimator.Play("deathstart_", true);
	mAnimator.QueueAnimation("deathloop_", true);
      }
    }
		
    if(mState == startState){
      mStateTimer += Time.deltaTime;
    }

    mHud.SetBlockHealth(mPlayerIndex, mBlockHealth);
    // Float cast keeps the fraction from truncating: 15 / 20 gives 0.75 rather than 0.
    mHud.SetHealthPerc(mPlayerIndex, (float)mHealth / STARTING_HEALTH);
    mHud.SetSpecialPerc(mPlayerIndex, (float)mSpecialValue / SPECIAL_METER_CAPACITY);
  }

  /// <summary>
  /// Block does not change state; it only adds block health and plays the particles. Special adds
  /// its strength to the meter before gathering.
  /// </summary>
  public void StartMove(BattleMove _move){
    if(_move.mMoveType == BattleMove.MoveType.Punch){
      ChangeState(AvatarState.Punch);
    } else if(_move.mMoveType == BattleMove.MoveType.Kick){
      ChangeState(AvatarState.Kick);
    } else if(_move.mMoveType == BattleMove.MoveType.Dodge){
      ChangeState(AvatarState.Dodging);
    } else if(_move.mMoveType == BattleMove.MoveType.Special){
      AddSpecialValue(_move.mStrength);
      ChangeState(AvatarState.GainSpecial);
    } else if(_move.mMoveType == BattleMove.MoveType.LaunchSpecial){
      ChangeState(AvatarState.SpecialAttack);
    } else if(_move.mMoveType == BattleMove.MoveType.Block){
      mParticleSystem.Play (); 
      AddBlockHealth(_move.mStrength);
    }
  }
	
  /// <summary>
  /// Zeroing the timer is what makes Update run the new state's entry step.
  /// </summary>
  private void ChangeState(AvatarState _newState){
    mLastState = mState;
    mState = _newState;
    mStateTimer = 0;
  }
	
  /// <summary>
  /// Punch and kick count as done after 0.25 seconds, so the next move can start before their
  /// animations end.
  /// </summary>
  public bool IsDoneMove(){
    return mState == AvatarState.Idle || ((mState == AvatarState.Punch || mState == AvatarState.Kick) && mStateTimer > 0.25);
  }
	
  /// <summary>
  /// Block health absorbs blockable damage first: block 3 and damage 1 leave block 2 and no damage;
  /// block 1 and damage 3 leave block 0 and damage 2. Both cases count as blocked, which picks the
  /// Block state and the smaller knockback. Returns whether anything was blocked.
  /// </summary>
  public bool OnHitByAttack(int _damage, bool _blockable, bool _doKnockback = true)
  {
    bool blocked = false;

    if(_blockable && !mIsDodged){
      if(mBlockHealth >= _damage){
	mBlockHealth -= _damage;
	_damage = 0;
	blocked = true;
	mBoard.FlashBlock();
	mBoard.shake(0.1f);
      } else if(mBlockHealth > 0){
	_damage -= mBlockHealth;
	mBlockHealth = 0;
	blocked = true;
      }
    }
    if(_damage > 0){
      mHealth -= _damage;
      Camera.main.transform.GetComponent<Shake>().addShake(0.15f);
      mBoard.FlashDamage();
      mBoard.shake(0.2f);
    }
    float knockback = ATTACK_MOVE_AMOUNT;
    if(blocked){
      knockback = BLOCK_MOVE_AMOUNT;
      ChangeState(AvatarState.Block);
    } else {
      ChangeState(AvatarState.Hit);
    }
    // Checked after the Hit or Block change so Dead replaces it.
    if(mHealth <= 0){
      OnDeath();
    }
    if(_doKnockback){
      Vector3 pos = transform.position;
      // Pushed in the attacker's facing direction, read from the attacker's Flippable.
      pos.x += knockback * mEnemy.transform.GetComponent<Flippable>().GetFacingX();
      transform.position = pos;
    }
    return blocked;
  }
	
  /// <summary>
  /// The attacker snaps ATTACK_SEPERATION in front of the enemy, hits for one blockable damage,
  /// then steps forward by the same knockback the enemy received, so the gap stays
  /// ATTACK_SEPERATION.
  /// </summary>
  void DoAttack(){
    mDidAttackThisCombo = true;
    if(!mIsDodged){
      Vector3 pos = transform.position;
      Vector3 enmPos = mEnemy.transform.position;
      pos.x = enmPos.x - ATTACK_SEPERATION * mFlippable.GetFacingX();
      bool blocked = mEnemy.OnHitByAttack(1, true);
      float knockback = ATTACK_MOVE_AMOUNT;
      if(blocked){
	knockback = BLOCK_MOVE_AMOUNT;
      }
      pos.x += knockback * mFlippable.GetFacingX();
      transform.position = pos;
    }
  }

  public void FaceDir(int _direction){
    mFlippable.CheckFlip(_direction);
  }

  public void SetEnemy(AvatarController _enemy){
    mEnemy = _enemy;
  }
	
  public void OnComboStart(){
    mRenderer.sortingOrder = ACTIVE_ORDERINLAYER;
    mDidAttackThisCombo = false;
  }
	
  /// <summary>
  /// Whichever fighter is dodged, a combo in which this fighter attacked ends that dodge.
  /// </summary>
  public void OnComboDone(){
    mRenderer.sortingOrder = IDLE_ORDERINLAYER;
    if(mIsDodged && mDidAttackThisCombo){
      EndDodge();
    } else if (mEnemy.IsDodged() && mDidAttackThisCombo){
      mEnemy.EndDodge ();
    }
  }

  /// <summary>
  /// Dying makes the enemy win and shows this fighter's lose banner.
  /// </summary>
  void OnDeath(){
    ChangeState(AvatarState.Dead);
    mEnemy.OnWin ();
    mGameOverAnimator.SetHidden (false);
    mGameOverAnimator.Play ("youlose", true);
  }

  void OnWin(){
    ChangeState(AvatarState.Win);
    mGameOverAnimator.SetHidden (false);
    mGameOverAnimator.Play ("youwin", true);
  }

  public void AddBlockHealth(int _delta){
    mBlockHealth += _delta;
    // E.g. 8 plus 4 is clamped to 10.
    mBlockHealth = Mathf.Min (mBlockHealth, MAX_BLOCKS);
  }

  public void AddSpecialValue(int value){
    mSpecialValue += value;
  }

  public bool IsSpecialReady(){
    return (mSpecialValue >= SPECIAL_METER_CAPACITY);
  }
	
  public void OnDodged(){
    mIsDodged = true;
    // Turns using its own offset from the enemy, the reverse of the offset EndDodge uses.
    mFlippable.CheckFlip(transform.position.x - mEnemy.transform.position.x);
  }
	
  public void EndDodge(){
    mIsDodged = false;
    mFlippable.CheckFlip(mEnemy.transform.position.x - transform.position.x);
  }
	
  public bool IsDodged(){
    return mIsDodged;
  }

  public void SetPlayerIndex(int _index){
    mPlayerIndex = _index;
    // Index 1 is turned with -1, any other index with 1.
    if(_index == 1){
      mFlippable.CheckFlip(-1);
    } else {
      mFlippable.CheckFlip(1);
    }
  }

  public AvatarState GetState(){ return mState; }
}

/*
 * Models one puzzle tile. init puts it at a board cell and shows its icon, and _update, run each
 * tick by the pool, moves it. A tile falls under gravity, bounces with shrinking height when it
 * lands, and then eases into its cell unless grabbed. Instead of a cell it can home into a queue
 * slot, or play a pop that scales and fades it out and then deactivates it. m_settleTimer counts
 * ticks since the tile last moved, and any motion zeroes it. m_position is written to the
 * transform each tick with shake and bounce added.
 */
using UnityEngine;

public class Cell : MonoBehaviour
{
  /// <summary>
  /// Movement constants divide by this: gravity 1.5 / 100 = 0.015 units per tick.
  /// </summary>
  private static float PPU = 100.0f;
  /// <summary>
  /// Tile size is the board size divided by columns or rows.
  /// </summary>
  public static float W = Board.WIDTH / Board.COLS;
  public static float H = Board.HEIGHT / Board.ROWS;
  public static float BASE_SCALE = 1.0f;
  public static int TYPE_NONE = -1;
  public static int TYPE_PUNCH = 0;
  public static int TYPE_KICK = 1;
  public static int TYPE_BLOCK = 2;
  public static int TYPE_DODGE = 3;
  public static int TYPE_SUPER = 4;
  /// <summary>
  /// Counts the five real types; TYPE_NONE is not among them.
  /// </summary>
  public static int NUM_TYPES = 5;

  public Board m_board;
  public bool m_active;
  public int m_id;
  /// <summary>
  /// Ticks since the tile last moved; falling, settling and m_settleDelay reset it.
  /// </summary>
  public int m_settleTimer;
  public int m_col;
  public int m_row;
  public int m_type;
  public Vector2 m_position;
  public Vector2 m_velocity;
  /// <summary>
  /// Negative fall speed while dropping, zero at rest.
  /// </summary>
  public float m_fall;
  public float m_bounceV;
  public float m_bounceY;
  public bool m_grabbed;
  public bool m_newCell;
  /// <summary>
  /// Queue slot being homed to, or -1.
  /// </summary>
  public int m_queueIndex;
  public int m_homingTimer;
  public int m_settleDelay;
  /// <summary>
  /// Pop progress in ticks, or -1 when not popping.
  /// </summary>
  public int m_popTimer;
	
  public SpriteAnimator m_spriteAnimator;
  public Shake m_shake;
  
  public void construct ()
  {
    m_spriteAnimator = GetComponent<SpriteAnimator> ();
    m_shake = GetComponent<Shake> ();
  }

  /// <summary>
  /// Returns to the unplaced state with -1 markers for cell, queue, homing and pop, and undoes any
  /// pop scale, fade or sorting change.
  /// </summary>
  public void reset ()
  {
    m_settleTimer = 0;
    m_col = -1;
    m_row = -1;
    m_type = TYPE_NONE;
    m_board = null;
    m_position.x = 0;
    m_position.y = 0;
    m_velocity.x = 0;
    m_velocity.y = 0;
    m_bounceV = 0;
    m_bounceY = 0;
    m_fall = 0;
    m_grabbed = false;
    m_newCell = false;
    m_queueIndex = -1;
    m_homingTimer = -1;
    m_settleDelay = 0;
    m_popTimer = -1;
    	
    m_spriteAnimator.SetHidden (false);
    m_spriteAnimator.GetSpriteRenderer ().color = new Color (1.0f, 1.0f, 1.0f, 1.0f);
    m_spriteAnimator.GetSpriteRenderer ().sortingLayerName = "PuzzleAction";
    m_spriteAnimator.GetSpriteRenderer ().sortingOrder = 0;

    transform.localScale = new Vector2 (BASE_SCALE, BASE_SCALE);
  }
  
  /// <summary>
  /// Resetting first clears scale and alpha left from a previous pop.
  /// </summary>
  public void init (Board _board, int _type, int _col, int _row)
  {
    reset ();
    m_board = _board;
    m_active = true;
    setType (_type);
    m_col = _col;
    m_row = _row;
    m_position.x = m_board.cellX (m_col);
    m_position.y = m_board.cellY (m_row);
  }

  /// <summary>
  /// Any other type value leaves the current animation playing.
  /// </summary>
  public void setType (int _type)
  {
    m_type = _type;
    if (m_type == TYPE_PUNCH) {
      m_spriteAnimator.Play ("Icon_Punch", true);
    }
    else if (m_type == TYPE_KICK) {
      m_spriteAnimator.Play ("Icon_Kcik", true);

    }
    else if (m_type == TYPE_BLOCK) {
      m_spriteAnimator.Play ("Icon_Sheild", true);

    }
    else if (m_type == TYPE_DODGE) {
      m_spriteAnimator.Play ("Icon_Dodge", true);

    }
    else if (m_type == TYPE_SUPER) {
      m_spriteAnimator.Play ("Icon_Super", true);
    }
  }

  public void _update ()
  {
    m_settleTimer++;
    float gravity = 1.5f / PPU;
    float bounce = 0.3f;

    if (m_col >= 0 && m_row >= 0) {
      float destX = m_board.cellX (m_col);
      float destY = m_board.cellY (m_row);
      		
      //fall	
      if (m_fall < 0 && m_position.y > destY) {
        m_fall -= gravity;
        m_position.y += m_fall;
        m_settleTimer = 0;
      }
      // Landing turns 30% of the fall speed into an upward bounce: a fall of -0.1 gives a bounce
      // speed of 0.03.
      if (m_fall < 0 && m_position.y <= destY) {
        m_bounceV = -m_fall * bounce;
        m_bounceY = 0;
        m_position.y = destY;
        m_fall = 0;
      }
			
      //bounce
      if (m_bounceV != 0) {
        m_bounceV -= gravity;
        m_bounceY += m_bounceV;
        if (m_bounceY <= 0) {
          m_bounceV *= -bounce;
          m_bounceY = 0;
        }
      }
			
      //update animation (startPop() overrides the animation)
      if (m_fall < 0) {
        // A falling tile stays hidden until it is within half a tile of row 0's height.
        if (m_position.y > m_board.cellY (0) + H * 0.5f) {
          m_spriteAnimator.SetHidden (true);
        }
        else {
          m_spriteAnimator.SetHidden (false);
        }
      }
      else {
        m_spriteAnimator.SetHidden (false);
      }
			
      //settle
      if (m_fall == 0 && !m_grabbed) {
        // Steps of 15 / PPU, snapping exactly once within 0.5 / PPU.
        if (Mathf.Abs (m_position.x - destX) > 0.5f / PPU) {
          m_position.x = Util.stepf (m_position.x, destX, 15.0f / PPU);
        }
        else {
          m_position.x = destX;
        }

        if (Mathf.Abs (m_position.y - destY) > 0.5f / PPU) {
          m_position.y = Util.stepf (m_position.y, destY, 15.0f / PPU);
        }
        else {
          m_position.y = destY;
        }

        if (m_position.x != destX || m_position.y != destY) {
          m_settleTimer = 0;
        }
      }
    }

    //homing
    if (m_queueIndex >= 0) {
      float destX = m_board.queueX (m_queueIndex);
      float destY = m_board.queueY (m_queueIndex);
      m_position.x = destX;
      m_position.y = Util.blend (m_position.y, destY, 0.35f);
    }
		
    //pop
    if (m_popTimer >= 0) {
      // A pop lasts 30 ticks; the tile grows and fades, then deactivates so the pool collects it.
      int time = 30;
      m_popTimer++;
      float t = (float)m_popTimer / time;
      float scale = Util.easeFastToSlow (t) * 0.5f; 
      transform.localScale = new Vector2 (BASE_SCALE + scale, BASE_SCALE + scale);
      float alpha = 1.0f * (1.0f - Util.easeFastToSlow (t));
      m_spriteAnimator.GetSpriteRenderer ().color = new Color (1.0f, 1.0f, 1.0f, alpha);

      if (m_popTimer >= time) {
        deactivate ();
      }
    }
    // Holds the settle timer at zero until the delay runs out.
    if (m_settleDelay > 0) {
      m_settleTimer = 0;
      m_settleDelay--;
    }
    //apply movement
    m_position.x += m_velocity.x;
    m_position.y += m_velocity.y;

    //shake
    Vector2 shake = m_shake.getShake2 ();

    //set transform position
    transform.position = new Vector2 (m_position.x + shake.x, m_position.y + shake.y + m_bounceY);
  }

  public void startFall ()
  {
    // Randomised starting fall speed.
    m_fall = -Random.Range (0.005f, 0.015f); //start cell falling from top
    m_settleTimer = 0;
  }

  public void startPop ()
  {
    // Cancels fall and bounce so the pop is not offset, and moves the tile to the foreground
    // layer.
    m_fall = 0;
    m_bounceV = 0;
    m_bounceY = 0;
    m_spriteAnimator.Play ("Icon_Glow", true);
    m_popTimer = 0;
    m_spriteAnimator.GetSpriteRenderer ().sortingLayerName = "PuzzleForeground";
    m_spriteAnimator.GetSpriteRenderer ().sortingOrder = 100;
  }

  public void startQueue (int _index)
  {
    m_col = -1;
    m_row = -1;
    m_queueIndex = _index;
    m_position = m_board.queuePos (_index);
    // Starts eight tile heights below its slot and rises into it by homing.
    m_position.y -= H * 8;
  }

  /// <summary>
  /// Once inactive, the pool's collect moves it out of the live range.
  /// </summary>
  public void deactivate ()
  {
    reset ();
    m_spriteAnimator.SetHidden (true);
    m_active = false;
  }
}

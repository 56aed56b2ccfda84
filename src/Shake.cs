/*
 * Keeps a shake amount that drops by 0.01 each fixed step and turns it into an offset made from
 * four summed sines of a per-object tick counter. addShake stacks amounts, while setShake only
 * raises them. The random starting timer keeps separate objects from shaking in step.
 */
using UnityEngine;

public class Shake : MonoBehaviour
{
  private float m_shakeAmount;
  private float m_shakeDecay;
  private int m_timer;
  
  void Start ()
  {
    reset ();

    m_timer = Random.Range (0, 1000);
    m_shakeDecay = 0.01f;
  }
  
  void FixedUpdate ()
  {
    m_timer++;
	
    if (m_shakeAmount > 0.0f) {
      m_shakeAmount -= m_shakeDecay;
    }
    if (m_shakeAmount < 0.0f) {
      m_shakeAmount = 0;
    }
  }

  public void addShake (float _amount)
  {
    // Stacks on top of the current amount: 0.15 decays to zero in 15 fixed steps.
    m_shakeAmount += _amount;
  }

  public void setShake (float _amount)
  {
    // Raises the amount to at least the given value without stacking.
    if (m_shakeAmount < _amount) {
      m_shakeAmount = _amount;
    }
  }

  public void reset ()
  {
    m_shakeAmount = 0;
    m_timer = Random.Range (0, 1000);
  }
  
  private float shakeComponent (float _offset, float _intensity)
  {
    if (_intensity > 0) {
      float ret = 0;
		
      // Four terms weighted 0.25 each keep the offset within plus or minus the intensity.
      ret += Mathf.Sin (_offset + m_timer * 1.3f) * 0.25f * _intensity;
      ret += Mathf.Sin (_offset + m_timer * 0.9f) * 0.25f * _intensity;
      ret += Mathf.Sin (_offset + m_timer * 0.7f) * 0.25f * _intensity;
      ret += Mathf.Sin (_offset + m_timer * 2.4f) * 0.25f * _intensity;
		
      return ret;
    }
    else {
      return 0;
    }
  }

  public float getShake ()
  {
    return shakeComponent (0, m_shakeAmount);
  }

  public Vector2 getShake2 ()
  {
    float xShake = shakeComponent (0, m_shakeAmount);
    // Phase offset 1 makes y differ from x.
    float yShake = shakeComponent (1, m_shakeAmount);
    return new Vector2 (xShake, yShake);
  }

  public Vector3 getShake3 ()
  {
    float xShake = shakeComponent (0, m_shakeAmount);
    float yShake = shakeComponent (1, m_shakeAmount);
    return new Vector3 (xShake, yShake, 0);
  }
}

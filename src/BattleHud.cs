/*
 * Updates per-player HUD elements by looking up a child named after the player index and then the
 * element by name. Health and special bars set an Image fill amount, and the block meter shows a
 * paused shield animation frame or hides at zero.
 */
using UnityEngine;
using UnityEngine.UI;



public class BattleHud : MonoBehaviour {



    void Start ()
    {
	
	}

    void Update ()
    {
	
	}



    public void SetHealthPerc( int _playerIndex, float perc )
    {
        transform.Find(_playerIndex.ToString()).Find("HealthBar").GetComponent<Image>().fillAmount = perc;
    }



    public void SetSpecialPerc( int _playerIndex, float perc )
    {
        transform.Find(_playerIndex.ToString()).Find("PowerupBar").GetComponent<Image>().fillAmount = perc;
    }



    public void SetBlockHealth( int _playerIndex, int _health )
    {
        if( _health == 0 )
        {
            transform.Find(_playerIndex.ToString()).Find("BlockMeter").GetComponent<Image>().enabled = false;
        }
        else
        {
            transform.Find(_playerIndex.ToString()).Find("BlockMeter").GetComponent<Image>().enabled = true;
            transform.Find(_playerIndex.ToString()).Find("BlockMeter").GetComponent<SpriteAnimator>().Play("shield_", true);
            // Frames are zero-based, so health 3 shows frame 2.
            transform.Find(_playerIndex.ToString()).Find("BlockMeter").GetComponent<SpriteAnimator>().SetFrame(_health-1);
            transform.Find(_playerIndex.ToString()).Find("BlockMeter").GetComponent<SpriteAnimator>().SetPaused(true);
        }
    }

}

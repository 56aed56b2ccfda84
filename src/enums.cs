/// <summary>
/// The last member of each enum equals its count of members, leaving out None; SpriteAnimator sizes
/// its effect timer array with SpriteEffect.Total.
/// </summary>
public enum Dir
{
    None = -1,
    Up = 0,
    Right,
    Down,
    Left,
    Total
}

public enum PlayerInput
{
    None = -1,
    MOVE_UP,
    MOVE_DOWN,
    MOVE_LEFT,
    MOVE_RIGHT,
    ACCEPT,
    SWIPE_UP,
    SWIPE_DOWN,
    SWIPE_LEFT,
    SWIPE_RIGHT,
    START,
    NUM_INPUT_ACTIONS
}

public enum SpriteEffect
{
    PulseYellow,
    PulseRed,
	PulsePurple,
	ChargeBlue,
	FlashBlue,
    Total,
}

/// <summary>
/// Up..Left are 0..3, so the values can index arrays of size Total.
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

/// <summary>
/// The order here differs from Dir (Down comes before Left), so the values are not interchangeable
/// with Dir.
/// </summary>
public enum PlayerInput
{
    None = -1,
    Up,
    Down,
    Left,
    Right,
    Accept,
    SwipeUp,
    SwipeDown,
    SwipeLeft,
    SwipeRight,
    Start,
    Total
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

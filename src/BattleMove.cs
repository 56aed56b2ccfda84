/*
 * Plain data record of a single combat move: which player makes it, what kind it is, and its
 * strength.
 */
using UnityEngine;



public class BattleMove {



    public enum MoveType
    {
        Punch,
        Kick,
        Dodge,
        Special,
        Block,
        LaunchSpecial,
        End
    };

    public int mPlayerIndex;
    public MoveType mMoveType;
    public int mStrength;
    
    public BattleMove( int _playerIndex, MoveType _moveType, int _strength )
    {
        mPlayerIndex = _playerIndex;
        mMoveType = _moveType;
        mStrength = _strength;
    }

}

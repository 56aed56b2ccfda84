/*
 * Static helpers for clamping, linear blending of floats and 2D vectors, moving a value toward a
 * target by at most a fixed step, cubic easing, picking the largest of four numbers, and tidying
 * text lines; the step helpers rely on the clamp helpers to cap each move.
 */
using UnityEngine;

public class Util
{
    public static int clamp( int _val, int _min, int _max )
    {
        return _val < _min ? _min : _val > _max ? _max : _val;
    }

    public static float clampf( float _val, float _min, float _max )
    {
        return _val < _min ? _min : _val > _max ? _max : _val;
    }

    public static float blend( float _start, float _end, float _mu )
    {
        // A _mu of 0 gives _start and 1 gives _end, and it is not clamped, so blend(2, 6, 0.25) is
        // 3 and blend(2, 6, 1.5) is 8.
        return _start + (_end - _start) * _mu;
    }

    public static Vector2 blend( Vector2 _start, Vector2 _end, float _mu )
    {
        return new Vector2(
            _start.x + (_end.x - _start.x) * _mu,
            _start.y + (_end.y - _start.y) * _mu
        );
    }

    public static int step( int _val, int _dst, int _step )
    {
        int diff = _dst - _val;
        // Caps the move at _step either way: step(3, 10, 2) gives 5, while step(3, 4, 2) lands on
        // 4.
        diff = clamp(diff, -_step, _step);
        return _val + diff;
    }

    public static float stepf( float _val, float _dst, float _step )
    {
        float diff = _dst - _val;
        diff = clampf(diff, -_step, _step);
        return _val + diff;
    }

    public static float easeFastToSlow( float _value )
    {
        _value = 1.0f - _value;
        _value = _value * _value * _value;
        _value = 1.0f - _value;
        return _value;
    }

    public static float easeSlowToFast( float _value )
    {
        _value = _value * _value * _value;
        return _value;
    }

    public static int largest( int _num0, int _num1, int _num2, int _num3 )
    {
        // Ties go to the lower index, as the earlier checks use >=.
        if (_num0 >= _num1 && _num0 >= _num2 && _num0 >= _num3)
            return 0;
        if (_num1 >= _num0 && _num1 >= _num2 && _num1 >= _num3)
            return 1;
        if (_num2 >= _num0 && _num2 >= _num1 && _num2 >= _num3)
            return 2;
        return 3;
    }

	public static string removeFileExtension( string _file )
	{
		int index = _file.LastIndexOf('.');
		// Index 0 means a leading dot, as in ".meta", so that name stays whole.
		if ( index <= 0 ) return _file;

		return _file.Substring(0, index);
	}

	public static string trimComments( string _line )
	{
		int index = _line.IndexOf("//");
		if ( index < 0 ) return _line.Trim();

		return _line.Substring(0, index).Trim();
	}

	public static string condenseSpaces( string _line )
	{
		return string.Join(" ", _line.Split(" ".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries));
	}

	public static bool containsWord( string _text, string _word )
	{
		// Matches any substring, so "sword" contains "word".
		return _text.ToLower().Contains(_word.ToLower());
	}
}

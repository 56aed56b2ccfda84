using UnityEngine;

public class Flippable : MonoBehaviour {

	private bool facingRight = true;

	// Use this for initialization
	void Start () {
		// Mathf.Sign(0) is 1, so a zero x scale counts as facing right.
		facingRight = Mathf.Sign(transform.localScale.x) > 0;
	}

	public void FaceTowards(GameObject _entity)
	{
		// Face the entity
		CheckFlip(transform.position.x < _entity.transform.position.x ? 1 : -1);
	}

	// Flip character so she always faces the direction that she will run
	public void CheckFlip(float dir)
	{
		if (dir > 0 && !facingRight)
		{
			Flip();
		}
		else if (dir < 0 && facingRight)
		{
			Flip();
		}
	}

	public void Flip()
	{
		facingRight = !facingRight;

		int scale = -1;
		if (facingRight)
		{
			scale = 1;
		}

		// Only the sign of x changes. The magnitude of the scale is kept.
		transform.localScale = new Vector3(Mathf.Abs(transform.localScale.x) * scale, transform.localScale.y, transform.localScale.z);
	}

	public int GetFacingX()
	{
		if (facingRight)
		{
			return 1;
		}

		return -1;
	}
}

using UnityEngine;

[ExecuteInEditMode]  // Makes Update() run even in editor
public class RepeatingBackground : MonoBehaviour {

	public Sprite bgSprite;

	private Transform bg1;
	private Transform bg2;
	private SpriteRenderer bg1Renderer;
	private SpriteRenderer bg2Renderer;

	private float bgWidth;

	// Use this for initialization
	void Start ()
	{
		// Requires children named BG1 and BG2, each with a SpriteRenderer.
		bg1 = transform.Find("BG1");
		bg2 = transform.Find("BG2");
		bg1Renderer = bg1.GetComponent<SpriteRenderer>();
		bg2Renderer = bg2.GetComponent<SpriteRenderer>();

		if (bgSprite)
		{
			// Extents are half the size, so an extents.x of 5 gives a width of 10. Sprite bounds
			// ignore any scale on BG1 and BG2.
			bgWidth = bgSprite.bounds.extents.x * 2;

			bg1Renderer.sprite = bgSprite;
			bg2Renderer.sprite = bgSprite;

			bg1.position = transform.position;
			bg2.position = transform.position + new Vector3(bgWidth, 0, 0);
		}
		else
		{
			// Clear sprites
			bg1.GetComponent<SpriteRenderer>().sprite = null;
			bg2.GetComponent<SpriteRenderer>().sprite = null;
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		// In edit mode only the placement from Start applies.
		if (Application.isPlaying)
		{
			UpdateBGPositions(Camera.main.transform.position);
		}
	}

	void UpdateBGPositions(Vector3 camPos)
	{
		if (!bgSprite)
		{
			return;
		}

		// if we are outside half width move our selves in one direciton
		float disToCam = camPos.x - bg1.position.x;
		// Example with width 10 and BG1 at 0: a camera at 6 is past 5, so BG1 moves to 10. There
		// is at most one jump per frame, so a large camera jump takes several frames to catch up.
		if (Mathf.Abs(disToCam) > bgWidth / 2)
		{
			var bgPos = bg1.position;
			if (disToCam > 0)
			{
				bgPos.x += bgWidth;
			}
			else
			{
				bgPos.x -= bgWidth;
			}

			bg1.position = bgPos;
		}

		// Ensure bg2 is adjacent to bg1
		disToCam = camPos.x - bg1.position.x;
		if (disToCam > 0)
		{
			var target = bg1.position + new Vector3(bgWidth, 0, 0);
			if (target != bg2.position)
			{
				bg2.position = target;
			}
		}
		else
		{
			var target = bg1.position + new Vector3(-bgWidth, 0, 0);
			if (target != bg2.position)
			{
				bg2.position = target;
			}
		}
	}
}

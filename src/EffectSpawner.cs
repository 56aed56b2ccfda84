/*
 * Spawns a copy of FXPrefab at this object's position and scale, then starts an animation on the
 * copy's FXController, either by name or by SpriteAnimator.VeldetoAnimation. Each overload returns
 * null when FXPrefab is unset.
 */
using UnityEngine;

public class EffectSpawner : MonoBehaviour {

	public GameObject FXPrefab;

	public GameObject SpawnEffect(string anim)
	{
		if (FXPrefab != null)
		{
			var effect = Instantiate(FXPrefab);
			effect.transform.position = transform.position;
			effect.transform.localScale = transform.localScale;

			// The prefab must carry an FXController, because SetAnimation is called on the result
			// without a check.
			var fxController = effect.GetComponent<FXController>();
			
			fxController.SetAnimation(anim);
			return effect;
		}

		return null;
	}

	/// <summary>
	/// Spawns at this object first, then moves the effect to position. A null effect is passed back
	/// unchanged.
	/// </summary>
	public GameObject SpawnEffect(string anim, Vector3 position)
	{
		var effect = SpawnEffect(anim);
		if (effect != null)
		{
			effect.transform.position = position;
		}

		return effect;
	}


	public GameObject SpawnEffect(SpriteAnimator.VeldetoAnimation anim)
	{
		if (FXPrefab != null)
		{
			var effect = Instantiate(FXPrefab);
			effect.transform.position = transform.position;
			effect.transform.localScale = transform.localScale;

			var fxController = effect.GetComponent<FXController>();

			fxController.SetAnimation(anim);
			return effect;
		}

		return null;
	}

	public GameObject SpawnEffect(SpriteAnimator.VeldetoAnimation anim, Vector3 position)
	{
		var effect = SpawnEffect(anim);
		if (effect != null)
		{
			effect.transform.position = position;
		}

		return effect;
	}
}

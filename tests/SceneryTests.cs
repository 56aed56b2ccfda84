/*
 * Tests the battle camera and scenery in a versus match by placing the fighters directly and
 * running frames. The camera is checked for following the fighters' midpoint, staying inside the
 * level edges at -20 and 20, and letting its shake die away. The backgrounds are checked for
 * parallax, drift and ground tiling.
 */
using UnityEngine;
using Xunit;

public class SceneryTests {
	static void Fighters(float _x0, float _x1) {
		Play.Fighter(0).position = new Vector3(_x0, -2, 1);
		Play.Fighter(1).position = new Vector3(_x1, -2, 0);
	}

	[Fact]
	public void CameraFollowsTheFightersMidpointWithinTheLevelEdgesAndShakeDecays() {
		Play.Versus(1);
		Transform camera = Camera.main.transform;
		float halfWidth = Camera.main.orthographicSize * Camera.main.aspect;
		// The fighters at 2 and 6 have a midpoint of 4, which the camera reaches within 100
		// frames.
		Fighters(2, 6);
		Play.Run(100);
		Assert.Equal(4f, camera.position.x, 2);
		Assert.Equal(0f, camera.position.y, 2);
		// At 20 and 26 the camera stops with its right edge at 20, and at -30 and -26 with its
		// left edge at -20.
		Fighters(20, 26);
		Play.Run(100);
		Assert.Equal(20 - halfWidth, camera.position.x, 3);
		Fighters(-30, -26);
		Play.Run(100);
		Assert.Equal(-20 + halfWidth, camera.position.x, 3);

		Shake shake = camera.GetComponent<Shake>();
		// A 0.15 shake moves the camera the next frame and is gone after 15 more.
		shake.addShake(0.15f);
		Play.Run(1);
		Assert.NotEqual(0f, shake.getShake());
		Play.Run(15);
		Assert.Equal(0f, shake.getShake());
	}

	[Fact]
	public void BackgroundsFollowTheCameraAndDustDrifts() {
		Play.Versus(1);
		Transform camera = Camera.main.transform;
		float dust = GameObject.Find("Dust").transform.position.x;
		Fighters(12, 18);
		Play.Run(50);

		// Hills move at half the camera's x, and dust drifts 0.5 left over 50 frames, or 1 s.
		Assert.Equal(camera.position.x * 0.5f, GameObject.Find("Hills").transform.position.x, 3);
		Assert.Equal(dust - 0.5f, GameObject.Find("Dust").transform.position.x, 3);
		Transform ground = GameObject.Find("Ground").transform;
		float bg1 = ground.Find("BG1").position.x;
		// BG1 stays within 10 of the camera, and BG2 sits 20 away from it.
		Assert.True(Mathf.Abs(camera.position.x - bg1) <= 10);
		Assert.Equal(20f, Mathf.Abs(ground.Find("BG2").position.x - bg1));
	}
}

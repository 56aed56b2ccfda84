using UnityEngine;

/// <summary>
/// Follows a target in fixed steps, adds shake from a Shake on the same object, then clamps x to
/// the level edges.
/// </summary>
public class BasicCamera : MonoBehaviour
{
  public float LeftLevelEdgeX;
  public float RightLevelEdgeX;
  private Camera mCamera;
  private Shake mShake;
  private Vector2 mTarget;
  private float camSpeed = 7.0f;
  // Use this for initialization
  void Start ()
  {
    mShake = GetComponent<Shake>();
    mCamera = GetComponent<Camera>();
    mTarget = Vector2.zero;
  }
	
  // Update is called once per frame
  void Update ()
  {
	
  }
	
  void FixedUpdate ()
  {
    float cameraHeight = mCamera.orthographicSize;
    // Half-width of the orthographic view: orthographicSize is half the height, so with size 5 and
    // aspect 1.6 this gives 8.
    float cameraWidth = cameraHeight * mCamera.aspect;

    //lerp to target position
    Vector2 newTarget = Vector2.Lerp (transform.position, mTarget, Time.fixedDeltaTime * camSpeed);

    //add shake
    Vector2 shake = mShake.getShake2 ();
    // Shake goes in before the clamp, so the camera never shakes past a level edge.
    newTarget += new Vector2 (shake.x, shake.y);

    //clamp target position
    newTarget.x = Mathf.Min (newTarget.x, RightLevelEdgeX - cameraWidth); //clamp right
    // Left is clamped last, so if the level is narrower than the view the left edge wins.
    newTarget.x = Mathf.Max (newTarget.x, LeftLevelEdgeX + cameraWidth); //clamp left
		
    //apply position
    transform.position = new Vector3 (newTarget.x, newTarget.y, transform.position.z);
  }

  public void SetTarget(Vector2 _target){
    mTarget = _target;
  }

  void LateUpdate ()
  {
    
  }
}

/*
 * Moves this layer by the camera's movement since the last frame, multiplied by paralaxFactor, on
 * each enabled axis. For example, if the camera moves 2 units right and the factor is 0.5, the
 * layer moves 1 unit right.
 */
using UnityEngine;

[ExecuteInEditMode]  // Makes Update() run even in editor
public class ParalaxLayer : MonoBehaviour
{
    public float paralaxFactor;

    public bool moveX = true;
    public bool moveY = true;

    Vector3 lastCameraPos;

    void Awake()
    {
        // Initialize previous camera position
        lastCameraPos = Camera.main.transform.position;
    }

    /// <summary>
    /// LateUpdate runs after every Update, so camera moves made in Update this frame are included.
    /// </summary>
    void LateUpdate()
    {
        Vector3 cameraPos = Camera.main.transform.position;
        Vector3 deltaCamPos = cameraPos - lastCameraPos;

        Vector3 pos = transform.position;
        if (moveX)
            pos.x += deltaCamPos.x * paralaxFactor;
        if (moveY)
            pos.y += deltaCamPos.y * paralaxFactor;

        transform.position = pos;

        lastCameraPos = cameraPos;
    }
}

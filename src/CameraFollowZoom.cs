/*
 * Moves the attached camera toward a target position and eases its orthographic size toward a
 * target zoom every frame, using Time.unscaledDeltaTime so it is unaffected by Time.timeScale.
 * Both targets are read through delegates stored by Setup. The fixed-value setters wrap a constant
 * in a lambda. Nothing moves until Setup has run once, because Update checks setupDone.
 */
using UnityEngine;
using System;

public class CameraFollowZoom : MonoBehaviour
{
    public Camera mainCamera;

    Func<Vector3> GetFollowPosition;
    Func<float> GetZoom;
    bool setupDone;

    void Start()
    {
        mainCamera = GetComponent<Camera>();
    }

    void Update()
    {
        if (setupDone)
        {
            HandleFollow();
            HandleZoom();
        }
    }

    public void Setup(Func<Vector3> GetFollowPosition_Func, Func<float> GetZoom_Func)
    {
        this.GetFollowPosition = GetFollowPosition_Func;
        this.GetZoom = GetZoom_Func;
        // Only Setup enables updates, so calling the Set* methods first stores targets but moves
        // nothing.
        setupDone = true;
    }

    public void SetFollowPosition_Func(Func<Vector3> FollowPosition_Func)
    {
        this.GetFollowPosition = FollowPosition_Func;
    }

    public void SetFollowPosition(Vector3 followPosition)
    {
        SetFollowPosition_Func(() => followPosition);
    }

    public void SetZoom_Func(Func<float> Zoom_Func)
    {
        this.GetZoom = Zoom_Func;
    }

    public void SetZoom(float zoom)
    {
        SetZoom_Func(() => zoom);
    }

    void HandleFollow()
    {
        Vector3 followPositionZ = GetFollowPosition();
        // Keeps the camera's own depth so only x and y follow the target.
        followPositionZ.z = transform.position.z;
        float distance = Vector3.Distance(followPositionZ, transform.position);
        if (distance > 0)
        {
            Vector3 direction = (followPositionZ - transform.position).normalized;
            float followspeed = 4f;
            // Each frame covers 4·dt of the remaining gap, an ease-out: with a gap of 10 and dt
            // 0.02 the camera moves 0.8.
            Vector3 postToMove = transform.position + direction * distance * followspeed * Time.unscaledDeltaTime;

            // When 4·dt exceeds 1 (dt above 0.25) the step would pass the target, so it snaps onto
            // it instead.
            if (Vector3.Distance(postToMove, transform.position) > distance)
            {
                postToMove = followPositionZ;
            }
            transform.position = postToMove;
        }
    }

    void HandleZoom()
    {
        float zoom = GetZoom();
        float diff = zoom - mainCamera.orthographicSize;
        float cameraZoomSpeed = 2f;
        // Same easing as the follow, at rate 2: size 5 toward 10 with dt 0.1 becomes 5 + 5·0.2 =
        // 6.
        mainCamera.orthographicSize += diff * Time.unscaledDeltaTime * cameraZoomSpeed;

        // Clamps overshoot in whichever direction the size was moving, which happens when 2·dt
        // exceeds 1.
        if (diff > 0)
        {
            if (mainCamera.orthographicSize > zoom)
            {
                mainCamera.orthographicSize = zoom;
            }
        }
        else
        {
            if (mainCamera.orthographicSize < zoom)
            {
                mainCamera.orthographicSize = zoom;
            }
        }
    }
}

/*
 * Moves the camera each LateUpdate toward a point offset from the target: a fixed height above it,
 * sideways by _offsetDirection plus addDirection, and back along Z by _distanceByZ less
 * addDistance, with Z clamped to a lower bound. The camera eases toward that point with
 * SmoothDamp, and two shake offsets are layered on top. Public setters and coroutines change
 * addDistance, addDirection and addFieldOfview over time, and Follow reads them on the next frame.
 * Start must run before Follow, because Start caches the camera and its base field of view. After
 * following, the audio manager is moved to the camera's position.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class CONCameraController : MonoBehaviour
{
    public System.Action SuperLateUpdate;
    private const float OFFSETY = 2.5f;
    private const float OFFSETZ = 10f;
    public Vector3 needPosition;
    public bool useNeedPosition;
    [SerializeField]
    private Transform _target;                                 //Объект следования камеры
    [SerializeField]
    private float _distanceByZ = 10f;                          //Дистанция от цели по Z
    [SerializeField]
    private float _distanceByY = 2.5f;                         //Дистанция от цели по Y
    [SerializeField]
    private float _maxDistanceByZ = 5f;
    [SerializeField]
    private float _offsetDirection;                           //Изменение направления камеры
    public bool canChangeDistance;                             //Можно ли менять дистанцию            
    public bool canChangeDirection;                            //Можно ли менять направление
    [HideInInspector]
    public float addDistance;                               //Доп смещение камеры по дистанции #
    [HideInInspector]
    public float addDirection;                              //Доп смещение камеры по напрявлению #
    public float addFieldOfview;
    public float timeSmooth;

    private bool _isShaking;
    private float _beginField;
    /// <summary>
    /// Lower clamp for the camera's Z. Only the Target setter sets it, so until then it is 0 and Z
    /// cannot drop below 0.
    /// </summary>
    private float currentMaxByZ;
    /// <summary>
    /// Random jitter built up by Shake. It is added after smoothing and cleared every Follow, so it
    /// never feeds into the SmoothDamp velocity.
    /// </summary>
    private Vector3 shakeValue = Vector3.zero;
    /// <summary>
    /// Push offset from ShakeDist. It is added to the goal point before smoothing, so the camera
    /// eases into it instead of jumping.
    /// </summary>
    private Vector3 _shakeDist = Vector3.zero;
    //Плавность камеры
    private float velocityDir;
    private float velocityDist;
    /// <summary>
    /// SmoothDamp velocity carried between frames for the follow motion.
    /// </summary>
    private Vector3 velocityCar = Vector3.zero;
    public float speedChangeDirection = 0.85f;
    public float speedChangeZoomFactor = 2f;
    private System.Collections.IEnumerator _zoomEnum;
    private System.Collections.IEnumerator _perspectiveEnum;
    private System.Collections.IEnumerator _dieEnum;

    //Использование тряски камеры
    private Camera _followCam;
    private bool _distancing;
    private float currentTimeShake;
    private float currentMagnitude;
    private float currentDuration;

    void Start()
    {
        // Base field of view captured once. Later field-of-view changes are expressed as
        // addFieldOfview relative to it.
        _beginField = Camera.main.fieldOfView;
        velocityDir = 0f;
        velocityDist = 0f;
        canChangeDistance = true;
        canChangeDirection = true;
        shakeValue = Vector3.zero;
        _shakeDist = Vector3.zero;
        _followCam = Camera.main;
    }

    void LateUpdate()
    {
        // Runs in LateUpdate so the target has finished moving this frame. SuperLateUpdate
        // subscribers then see the final camera position.
        Follow();
        if(SuperLateUpdate != null)
        SuperLateUpdate();
        
        Lorvizo.Audio.AudioManager.instance.transform.position = transform.position;
    }

    #region Follow

    private void Follow()
    {
        // A disabled camera skips everything, including the field-of-view update.
        if (!_followCam.enabled)
            return;
        
        _followCam.fieldOfView = _beginField + addFieldOfview;

        // With no target, the camera stays put unless useNeedPosition is set, in which case it
        // jumps to needPosition without smoothing.
        if (_target == null)
        {
            if(useNeedPosition)
                transform.position = needPosition;
            return;
        }

        float newPosX = _offsetDirection + addDirection;
        // Example with target (3,1,20), _offsetDirection 0, addDirection 2, _distanceByY 2.5,
        // _distanceByZ 10, addDistance 0 and currentMaxByZ 5: the goal is (5,3.5,10). If the
        // target's z were 12, z would be clamped to 5.
        Vector3 newPosition = new Vector3(_target.position.x + newPosX, _target.position.y + _distanceByY, Mathf.Clamp(_target.position.z - _distanceByZ + addDistance, currentMaxByZ, Mathf.Infinity));
        transform.position = Vector3.SmoothDamp(transform.position, newPosition + _shakeDist, ref velocityCar, timeSmooth) + shakeValue;
        shakeValue = Vector3.zero;
    }

    #endregion

    #region GetSet

    public float OffsetX
    {
        get { return _offsetDirection; }
    }
    public float OffsetZ
    {
        get { return _distanceByZ; }
    }
    public float OffsetY
    {
        get { return _distanceByY; }
    }
    public bool HoldDistance
    {
        set { canChangeDistance = !value; }
    }
    public bool HoldDirection
    {
        set { canChangeDirection = !value; }
    }
    public Transform Target
    {
        get { return _target; }
        set
        {
            // Recomputes the offsets from the camera's current position, so Follow keeps it where
            // it is instead of jumping. Example: camera z 0, target z 10, _distanceByZ 10 gives
            // addDistance 0, so the goal z is 10-10+0=0. currentMaxByZ becomes 10-10-5=-5 and
            // stays fixed after that.
            _target = value;
            if (_target != null)
            {
                shakeValue = Vector3.zero;
                currentMaxByZ = _target.transform.position.z - _distanceByZ - _maxDistanceByZ;
                addDistance = transform.position.z - _target.position.z + _distanceByZ;
                addDirection = transform.position.x - _target.position.x - _offsetDirection;
            }
        }
    }

    #endregion

    #region ChangeInvoke

    public void SetCameraShake(float duration,float magnitude, float maxMagnitude = 0.4f)
    {
        // Repeated calls add to the magnitude up to the cap. For example, 0.3 plus 0.2 with a cap
        // of 0.4 gives 0.4. The running Shake coroutine reads the new duration and magnitude on
        // its next iteration.
        currentMagnitude = Mathf.Clamp(currentMagnitude + magnitude,0,maxMagnitude);
        currentDuration = duration;
        currentTimeShake = 0;

        // Only one Shake coroutine runs at a time. Further calls only feed it new values.
        if (!_isShaking)
        {
            StartCoroutine(Shake());
        }
    }
    public void CameraPerspectiveField(float value, float duration, float fieldValue)
    {
        // Earlier zoom coroutines are not stopped, so overlapping calls each write addDistance and
        // addFieldOfview every frame.
        StartCoroutine(ZoomFactor(value, duration, fieldValue));

    }
    public void SetNewDistance(float value, float duration)
    {
        if (canChangeDistance)
        {
            if (duration > 0)
            {
                StartCoroutine(NewDistance(value, duration));
            }
            else
            {
                // Without a duration, each call moves addDistance only one SmoothDamp step toward
                // value. Reaching value needs repeated calls, and velocityDist holds the damping
                // state between those calls.
                addDistance = Mathf.SmoothDamp(addDistance, value, ref velocityDist, speedChangeZoomFactor);
            }
        }
    }

    public void SetNewDirection(float value, float duration)
    {
        if (canChangeDirection)
        {
            if (duration > 0)
            {
                StartCoroutine(NewDirection(value, duration));
            }
            else
            {
                // Like the distance case, this is one step per call, with velocityDir carrying the
                // state.
                addDirection = Mathf.SmoothDamp(addDirection, value, ref velocityDir, speedChangeDirection);
            }
        }
    }
    public void SnapToPosition()
    {
        if (_target != null)
        {
            float newPosX = _offsetDirection + addDirection;
            // Uses the same goal as Follow but sets it directly, with no smoothing and no shake
            // offsets.
            Vector3 newPosition = new Vector3(_target.position.x + newPosX, _target.position.y + _distanceByY, Mathf.Clamp(_target.position.z - _distanceByZ + addDistance, currentMaxByZ, Mathf.Infinity));
            transform.position = newPosition;
        }
    }
    public void SnapToPosition(Transform t)
    {
        if (t != null)
        {
            float newPosX = _offsetDirection + addDirection;
            // Unlike Follow, this overload does not clamp Z to currentMaxByZ.
            Vector3 newPosition = new Vector3(t.position.x + newPosX, t.position.y + _distanceByY, t.position.z - _distanceByZ + addDistance);
            transform.position = newPosition;
        }
    }

    /// <summary>
    /// Returns where the camera would settle for a given target point, using Follow's formula
    /// without smoothing or shake.
    /// </summary>
    public Vector3 NeedPoint(Vector3 point)
    {
        float newPosX = _offsetDirection + addDirection;
        return new Vector3(point.x + newPosX, point.y + _distanceByY, Mathf.Clamp(point.z - _distanceByZ + addDistance, currentMaxByZ, Mathf.Infinity));
    }

    /// <summary>
    /// Сдвиг камеры
    /// распределяем время между двумя точками
    /// </summary>
    public void SetShakeDist(Vector3 distPosition, float maxTime = 0.11f)
    {
        // Requests made while a push is still running are ignored, not queued.
        if (!_distancing)
        {
            StartCoroutine(ShakeDist(distPosition, maxTime));
        }
    }

    #endregion

    #region Enumerators

    IEnumerator ShakeDist(Vector3 dist, float maxTime = 0.11f)
    {
        _distancing = true;
        float time = 0;
        while (time < maxTime)
        {
            time += Time.deltaTime;
            // The first loop eases the offset from zero to dist over maxTime, and the second eases
            // it back. Lerp clamps t, so each half ends exactly at its endpoint even when time
            // overshoots.
            _shakeDist = Vector3.Lerp(Vector3.zero, dist, time / maxTime);
            yield return new WaitForEndOfFrame();
        }
        time = 0;
        while (time < maxTime)
        {
            time += Time.deltaTime;
            _shakeDist = Vector3.Lerp(dist, Vector3.zero, time / maxTime);
            yield return new WaitForEndOfFrame();
        }
        _distancing = false;
    }


    IEnumerator NewDirection(float value, float duration)
    {
        float currentTime = 0;
        if (duration == 0)
            addDirection = value;
        float startDir = addDirection;
        while (currentTime < duration)
        {
            currentTime += Time.deltaTime;
            // Interpolates from the value captured at start. Example: duration 0.5 and deltaTime
            // 0.2 give t = 0.4, 0.8, then 1.2 clamped to 1.
            addDirection = Mathf.Lerp(startDir, value, currentTime / duration);
            yield return new WaitForEndOfFrame();
        }
    }

    IEnumerator NewDistance(float value, float duration)
    {
        float currentTime = 0;
        if (duration == 0)
            addDistance = value;
        float startDist = addDistance;
        while (currentTime < duration)
        {
            currentTime += Time.deltaTime;
            addDistance = Mathf.Lerp(startDist, value, currentTime / duration);
            yield return new WaitForEndOfFrame();
        }
    }

    IEnumerator ZoomFactor(float count, float time, float coof)
    {
        float currentTime = 0;
        if (time == 0)
        {
            addDistance = count;
            addFieldOfview = count * coof;
        }
        float startField = addFieldOfview;
        float startDistance = addDistance;

        while (currentTime < time)
        {
            currentTime += Time.deltaTime;
            addDistance = Mathf.Lerp(startDistance, count, currentTime / time);
            // The field-of-view goal is count times coof. For example, count 2 and coof 3 ease
            // addDistance to 2 and addFieldOfview to 6. With time 0 both are set at once and the
            // loop is skipped.
            addFieldOfview = Mathf.Lerp(startField, count * coof, currentTime / time);
            yield return new WaitForEndOfFrame();
        }
    }
   
    private IEnumerator Shake()
    {
        _isShaking = true;
        float shakingTime = 0;
        while (shakingTime < currentDuration)
        {
            Vector3 originalCamPos = transform.position;
            shakingTime += Time.deltaTime;

            float damper = 1.0f;
            float x = UnityEngine.Random.value * 2.0f - 1.0f;
            float y = UnityEngine.Random.value * 2.0f - 1.0f;
            // Each axis is a random value in [-1,1] scaled by magnitude and frame time, divided by
            // shakingTime/0.5+1. The result halves at 0.5 s and falls to a quarter at 1.5 s.
            x *= currentMagnitude * damper / (shakingTime / 0.5f + 1) * Time.deltaTime;
            y *= currentMagnitude * damper / (shakingTime / 0.5f + 1) * Time.deltaTime;

            shakeValue += new Vector3(x, y, 0);
            yield return new WaitForEndOfFrame();
        }
        // Resetting the magnitude lets the next SetCameraShake start from zero rather than adding
        // to a finished shake.
        currentDuration = 0;
        currentMagnitude = 0;
        _isShaking = false;
    }

    #endregion
}

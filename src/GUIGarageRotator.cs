/*
 * Turns pointer drags into garage motion. Outside preview mode, a horizontal drag slides the
 * scroll-snap container, and the slide keeps momentum that halves every frame. In preview mode,
 * drag x spins the current car about world up, and drag y tilts the camera; both decay by 5% per
 * frame. Every LateUpdate the camera is placed on an arc around the current car, using that tilt
 * and a distance derived from carSelect.CurrentPosition. Leaving preview mode starts coroutines
 * that ease the tilt and the car's yaw back; entering preview mode stops them.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GUIGarageRotator : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler, IPointerClickHandler, IPointerDownHandler
{
    [SerializeField] private HorizontalScrollSnap snap;
    [SerializeField] private GUIGarageCarSelect carSelect;
    [SerializeField] private GameObject closeGo;
    [SerializeField] private float maxVel = 20;
    [SerializeField] private float sensitivity = 0.1f;
    [SerializeField] private float sensitivityRotation = 0.2f;

    /// <summary>
    /// velocity is the last per-event drag delta times the mode's sensitivity, and it decays each
    /// frame; startDrag tells a click from a drag.
    /// </summary>
    private Vector2 prevPoint;
    private Vector2 velocity;
    private Vector2 startDrag;

    private bool _previewMode = false;

    private float _distance;
    private bool _stabilizing;
    private IEnumerator stabilizeRoutine;
    private IEnumerator carRoutine;

    private Vector3 velCamRotation;
    [SerializeField] private Camera cam;
    private float beginY;
    private PositionComponent camPosition;
    /// <summary>
    /// Yaw of the car shown at start, which SetToDefaultCar turns the current car back to.
    /// </summary>
    private float startRotation;
    /// <summary>
    /// True only during a non-preview drag, so DragObjects adds no inertia on top of the direct
    /// move in OnDrag.
    /// </summary>
    private bool drags;
    /// <summary>
    /// Camera tilt in degrees, kept in [-40, 2] by RotateObjects.
    /// </summary>
    private float angleCam;

    private void Awake()
    {
    }

    // Use this for initialization
    private void Start()
    {
        Transform current = snap.Icos[snap.CurrentScreen()].transform;

        _distance = Vector3.Distance(current.position, cam.transform.position);

        startRotation = current.localEulerAngles.y;

        camPosition = cam.GetComponent<PositionComponent>();

        // Base height that the arc in UpdateCameraRotation offsets from.
        beginY = camPosition.Position.y;
    }

    // Update is called once per frame
    private void LateUpdate()
    {
        if (PreviewMode)
        {
            RotateObjects();
        }
        else
        {
            DragObjects();
        }
        UpdateCameraRotation();
    }

    private void UpdateCameraRotation()
    {
        float z = snap.Icos[snap.CurrentScreen()].transform.position.z;

        Transform tr = snap.Icos[snap.CurrentScreen()].transform;
        if (_previewMode)
        {
            _distance = Vector3.Distance(tr.position, cam.transform.position);
        }

        // At angleCam 0 the angle is 180 degrees (cos -1, sin 0), so the camera sits filalDistance
        // back on z at beginY; a tilt of -30 gives 150 degrees and raises it by half that
        // distance.
        float rad = (angleCam + 180) * Mathf.Deg2Rad;
        float filalDistance = z - carSelect.CurrentPosition;

        float posZ = tr.position.z + Mathf.Cos(rad) * filalDistance;

        float posY = beginY + Mathf.Sin(rad) * filalDistance;

        cam.transform.eulerAngles = Vector3.right * -angleCam;
        camPosition.Position = new Vector3(cam.transform.position.x, posY, posZ);
    }

    private void DragObjects()
    {
        // Inertia example: velocity.x 4 moves the container by 4, 2, 1 ... 0.0625, about 7.94 in
        // total, and stops once the value drops to 0.03125.
        if (!drags && Mathf.Abs(velocity.x) > 0.05f)
        {
            snap.ScreenContainer.transform.position += Vector3.right * velocity.x;
            velocity *= 0.5f;
        }
    }

    private void RotateObjects()
    {
        Transform current = snap.Icos[snap.CurrentScreen()].transform;

        // For any non-zero velocity.x the axis is world up, and the car turns by -velocity.x
        // degrees.
        current.Rotate((new Vector3(0, Mathf.Abs(velocity.x)).normalized), -velocity.x, Space.World);

        angleCam = Mathf.Clamp(angleCam + velocity.y / 2f, -40, 2);

        velocity *= 0.95f;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        snap.OnBeginDrag(eventData);
        prevPoint = eventData.position;
    }

    public void OnDrag(PointerEventData eventData)
    {
        // While the snap blocks changes, drag events are dropped entirely, including velocity
        // updates.
        if (snap.blockChange)
            return;

        snap.OnDrag(eventData);
        drags = !PreviewMode;

        float sense = !PreviewMode ? sensitivity : sensitivityRotation;

        // A 50 px move with sensitivity 0.1 gives a velocity of 5.
        velocity = (eventData.position - prevPoint) * sense;
        prevPoint = eventData.position;

        if (!PreviewMode)
        {
            snap.ScreenContainer.transform.position += Vector3.right * velocity.x;
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // Clearing the flag lets DragObjects apply the remaining velocity.x as inertia.
        drags = false;
        snap.OnEndDrag(eventData);
    }

    private IEnumerator SetToDefault()
    {
        _stabilizing = true;
        // Each frame covers 5*deltaTime of the remaining tilt, then snaps to 0 once within 0.005.
        while (Mathf.Abs(angleCam) > 0.005f)
        {
            angleCam = Mathf.Lerp(angleCam, 0, Time.deltaTime * 5);
            yield return new WaitForEndOfFrame();
        }

        angleCam = 0f;

        _stabilizing = false;
    }

    private IEnumerator SetToDefaultCar(int index)
    {
        Transform t = snap.Icos[snap.CurrentScreen()];

        float currentAngle = t.localEulerAngles.y;

        float deltaAngle = Mathf.DeltaAngle(currentAngle, startRotation);

        // Zeroing velocity also cancels any pending spin or slide inertia.
        velocity = Vector3.zero;

        while (Mathf.Abs(deltaAngle) > 0.005f)
        {
            // Covers 5*deltaTime of the shortest signed gap each frame; writing localEulerAngles
            // zeroes the x and z rotation.
            currentAngle = Mathf.Lerp(currentAngle, currentAngle + deltaAngle, Time.deltaTime * 5);

            t.localEulerAngles = new Vector3(0, currentAngle, 0);
            deltaAngle = Mathf.DeltaAngle(currentAngle, startRotation);
            yield return new WaitForEndOfFrame();
        }
    }

    #region Getters-Setters

    public void OnPointerClick(PointerEventData eventData)
    {
        // A release more than 15 px from the press counts as a drag, not a click.
        if ((eventData.position - startDrag).magnitude > 15)
            return;

        if (closeGo.activeSelf)
        {
            closeGo.SetActive(false);
        }

        if (ProgressCokies.shop.cars[GUIGarageModel.currentCar].bought)
        {
            MusicManager.MetalClickToCar();
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        startDrag = eventData.position;
    }

    public bool PreviewMode
    {
        get
        {
            return _previewMode;
        }
        set
        {
            _previewMode = value;
            // Leaving preview eases the tilt and the yaw back; entering preview stops both
            // routines so they don't fight new input.
            if (!_previewMode)
            {
                stabilizeRoutine = SetToDefault();
                StartCoroutine(stabilizeRoutine);

                carRoutine = SetToDefaultCar(snap.CurrentScreen());
                StartCoroutine(carRoutine);
            }
            else
            {
                if (carRoutine != null)
                {
                    StopCoroutine(carRoutine);
                    carRoutine = null;
                }

                // stabilizeRoutine is stopped only while _stabilizing shows that it is still
                // running.
                if (_stabilizing)
                {
                    StopCoroutine(stabilizeRoutine);
                    _stabilizing = false;
                }
            }
        }
    }

    #endregion Getters-Setters
}

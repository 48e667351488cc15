/*
 * Builds a scrolling carousel of garage car models and drives a per-car camera zoom. Init
 * instantiates each prefab and switches off its control, motion, effects and garage-disabled
 * objects. It then adds the car to the scroll snap with an optional scale and subscribes the zoom
 * handlers when a camera is set. The target zoom is the original camera z times a per-config
 * factor, and Update smooths currentPosition toward it for other code to read.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class GUIGarageCarSelect : MonoBehaviour
{
	public HorizontalScrollSnap scrollSnap;

	public List<CONSkinnerController> carSkinners;

	[SerializeField] private float[] customScales;
	[SerializeField] private float timeDampingZoom = 0.3f;
	[SerializeField] private Camera cam;

	/// <summary>
	/// Indexed by car config id; Init pads it with 1 so every loaded car's id has an entry.
	/// </summary>
	[SerializeField] public List<float> camZoom;
	[SerializeField] private bool enableZoom;
	[SerializeField] private GUIGarageModel _model;

	/// <summary>
	/// Camera z captured in Init; every target zoom is a multiple of it.
	/// </summary>
	private float originalZoom;

	/// <summary>
	/// Target z that Update moves toward.
	/// </summary>
	private float currentZoom;

	/// <summary>
	/// Smoothed z exposed through CurrentPosition.
	/// </summary>
	private float currentPosition;

	public float OriginalZoom
	{
		get
		{
			return originalZoom;
		}
	}

	public float CurrentZoom
	{
		get
		{
			return currentZoom;
		}
	}

	public float CurrentPosition
	{
		get
		{
			return currentPosition;
		}
	}

	/// <summary>
	/// gos and _model.CarsLoad are read with the same index, so CarsLoad must be at least as long
	/// as gos.
	/// </summary>
	public void Init (GUIGarageModel.CarLoad[] gos)
    {
    	if (cam != null)
    	{
    		originalZoom = currentPosition = currentZoom = cam.transform.position.z;
		}
        
        for (int i = 0; i < gos.Length; i++)
        {
            GameObject go = Instantiate(gos[i].go) as GameObject;

            go.GetComponent<IControllsVehicle>().Enable = false;
            go.transform.rotation = Quaternion.Euler(0,-45,0);
            go.GetComponent<Rigidbody>().velocity = Vector3.zero;

            go.GetComponent<CONVehicleController>().useStabiliing = false;

            carSkinners.Add(go.GetComponent<CONSkinnerController>());
            ParticleSystem[] systems = go.GetComponentsInChildren<ParticleSystem>(true);
            var obj = go.GetComponentsInChildren<DisableObjectGarageCar>(true);
            foreach(DisableObjectGarageCar gameObject in obj)
            {
                gameObject.gameObject.SetActive(false);
            }
            if (systems != null)
            {
                for (int j = 0; j < systems.Length; j++)
                {
                    systems[j].Stop();
                }
            }

            

            float mul = 1f;

        	// Scales are looked up by config id, and ids beyond the array keep a scale of 1.
        	if (customScales.Length > _model.CarsLoad[i].idConfig)
        	{
        		mul = customScales[_model.CarsLoad[i].idConfig];
        	}

            GameObject tmp = scrollSnap.AddIco(go, mul);

            Helpers.SetOnGround (go.transform, go.transform.position);

            // For example, id 3 with two entries adds two 1s so that camZoom[3] exists.
            while (camZoom.Count <= _model.CarsLoad[i].idConfig)
            {
                camZoom.Add(1f);
            }
        }

        scrollSnap.Init ();

        if (cam != null)
        {
        	// Handlers are attached only with a camera, because SetCamImmediate moves it.
        	scrollSnap.OnChangeImmediate += SetCamImmediate;
        	scrollSnap.OnChange += CamChange;
    	}
    }

    private void SetCamImmediate(int obj)
    {
    	var pos = cam.transform.position;
    	// Jumps without smoothing; with an original of -10 and a factor of 1.2, z becomes -12.
    	pos.z = currentZoom = originalZoom * camZoom[_model.CarsLoad[obj].idConfig];
		cam.GetComponent<PositionComponent>().Position = pos;
    }

    void Update()
	{
		if (enableZoom)
		{
			// velOfCam persists between frames because SmoothDamp keeps its velocity there;
			// timeDampingZoom is roughly the time taken to reach the target.
			currentPosition = Mathf.SmoothDamp(currentPosition, currentZoom, ref velOfCam, timeDampingZoom);
		}
		else if (cam != null)
		{
			currentPosition = cam.transform.position.z;
		}
	}

    private void CamChange(int obj)
    {
    	// Sets only the target; Update moves toward it over time.
    	currentZoom = originalZoom * camZoom[_model.CarsLoad[obj].idConfig];
    }

    private float velOfCam;
}

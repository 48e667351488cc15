/*
 * Turns player input into vehicle commands. Each Update first maps keys to named events on the
 * base manager, then applies swipe and touch values that are set on this component from outside.
 * Touch sets acceleration, a positive swipe launches a rocket, and a negative swipe flips the
 * weapon and updates the HUD. Both values are cleared at the end of every frame, so each swipe or
 * touch acts once.
 */
using UnityEngine;

[RequireComponent(typeof(CONPlayerControlls))]
[RequireComponent(typeof(CONVehicleController))]
public class CONPlayableVehicleController : MonoBehaviour
{
    #region Variables

    [HideInInspector] 
    public int swipeValue;

    [HideInInspector] 
    public int touchValue;

    public bool blockControlls;


    private CONVehicleController _vehicle;
    private CONPlayerControlls _playerControlls;
    
    #endregion
    
    void Start()
    {
        _vehicle = GetComponent<CONVehicleController>();
        _playerControlls = GetComponent<CONPlayerControlls>();
        // Keeps the vehicle on the Z lane where it starts.
        _playerControlls.Direction = transform.position.z;
    }
    void Update()
    {
        CheckKeyboard();
        SetControlls();
    }
    /// <summary>
    /// Проверка клавиатуры
    /// </summary>
    void CheckKeyboard()
    {
        if(Input.GetKeyDown(KeyCode.Z))
        {
            MANBaseManager.Instance.OnEventValue("Turel");
        }
        if(Input.GetKeyDown(KeyCode.X))
        {
            MANBaseManager.Instance.OnEventValue("Rocket");
        }
        if (Input.GetKeyDown(KeyCode.Space))
        {
            MANBaseManager.Instance.OnEventValue("Nitro");
        }
        // Unlike the keys above, the vertical axis raises Break or Gas on every frame it is held,
        // not only on the first press.
        if(Input.GetAxisRaw("Vertical") < 0)
        {
            MANBaseManager.Instance.OnEventValue("Break");
        }
        else if(Input.GetAxisRaw("Vertical") > 0)
        {
            MANBaseManager.Instance.OnEventValue("Gas");
        }
    }

    /// <summary>
    /// Обработка управления
    /// </summary>
    private void SetControlls()
    {
        // проверка блокировки управления
        if (blockControlls)
        {
            // Blocking zeroes input before it is applied, so acceleration receives 0 and no swipe
            // action runs.
            swipeValue = 0;
            touchValue = 0;
        }

        //TouchController
        float touchAxis = (float) touchValue;
        _playerControlls.Accelerate(touchAxis);

        //swipeController
        if (RocketHandler > 0)
        {
            _playerControlls.LaunchRocket();
        }
        if (swipeValue < 0)
        {
            _playerControlls.RotateWeapon();

            // меняем направление взгляда турели на случай если игрок использует только ротатор
            LogicHUDController.Instance.ChangeWeapon(!_playerControlls.WatchingBackWeapon);
        }

        swipeValue = 0;
        touchValue = 0;
    }

    int RocketHandler
    {
        get
        {
            // Any positive swipe counts as a rocket request; zero or negative gives 0.
            int result = swipeValue <= 0 ? 0 : 1;
            return result;
        }
    }
}

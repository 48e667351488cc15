/*
 * Awake stores the main camera's starting culling mask in layer, and each layer button flips one
 * bit of it and reapplies it. The cull-all button switches the camera between an empty mask and
 * that stored mask. Start also wires a button that shows or hides the HUD object and turns debug
 * mode on.
 */
using UnityEngine;
using UnityEngine.UI;
using Lorvizo.DebugModule;

public class TestCulling : MonoBehaviour
{
    public Button enemy;
    public Button player;
    public Button decor;
    public Button water;
    public Button def;
    public Button ground;
    public Button cullAll;
    public Button hudd;

    int layer;

    private bool CullAll
    {
        get { return _isMask; }
        set
        {
            _isMask = value;
            // True sets mask 0 so nothing renders; false restores layer with any earlier per-layer
            // toggles kept.
            Camera.main.cullingMask = _isMask?0:layer;
        }
    }

    private bool _isMask;

    #region MonoBehaviour

    private void Awake()
    {
        // Awake runs before Start, so the mask is read before any listener can change it.
        layer =Camera.main.cullingMask;
    }

    private void Start()
    {
        enemy.onClick.AddListener(() => SetMask("Enemy"));
        player.onClick.AddListener(() => SetMask("Player"));
        decor.onClick.AddListener(() => SetMask("Decor"));
        water.onClick.AddListener(() => SetMask("Water"));
        def.onClick.AddListener(() => SetMask("Default"));
        ground.onClick.AddListener(() => SetMask("Ground"));
        cullAll.onClick.AddListener(() => CullAll = !CullAll);
        hudd.onClick.AddListener(()=>LogicHUDController.Instance.gameObject.SetActive(!LogicHUDController.Instance.gameObject.activeSelf));
        DebugFacade.Init();
        DebugFacade.isDebug = true;
    }

    #endregion

    private void SetMask(string mask)
    {
        // XOR flips one bit: if the name maps to layer 4, bit value 16 toggles between shown and
        // hidden.
        layer ^= 1 << LayerMask.NameToLayer(mask);
        Camera.main.cullingMask = layer;
    }
}

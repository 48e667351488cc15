/*
 * Advert popup that, while enabled, blocks the cross menu when one exists and holds a back-button
 * action. It closes either directly or by opening the premium shop. Callers may show a loading
 * tint or a "sorry" object, then call DisableTint to play the tint's exit animation and close the
 * window once that animation ends.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GUIAdvertWindow : MonoBehaviour
{
    public Button closeBtn, GoToShopBtn;
    public Animator loadTint;
    public GameObject sorryGuys;

    public void Awake() {
        closeBtn.onClick.AddListener(CloseWindow);
        GoToShopBtn.onClick.AddListener(ClickToShop);
    }

    public bool Active { get { return gameObject.activeSelf; } set { gameObject.SetActive(value); } }

    public void SetLoadTint() {
        loadTint.gameObject.SetActive(true);
    }

    public void DisableTint() {
        loadTint.SetTrigger("Tint");
        StartCoroutine(VideoTintDisable(loadTint));
    }
    /// <summary>
    /// Counts unscaled time, so the wait still advances when Time.timeScale is zero. It re-reads
    /// the layer-0 state length each frame because the "Tint" trigger may change the state after
    /// the coroutine starts.
    /// </summary>
    IEnumerator VideoTintDisable(Animator anim) {
        float time = 0;
        while (time < anim.GetCurrentAnimatorStateInfo(0).length) {
            time += Time.unscaledDeltaTime;
            yield return new WaitForEndOfFrame();
        }
        anim.gameObject.SetActive(false);
        // OnDisable does not remove the back action, so each closing path in this class removes it
        // before hiding.
        MANInputBackManager.Instance.DestroyLast(CloseWindow);
        Active = false;
    }

    public void SetSorryGuys() {
        sorryGuys.gameObject.SetActive(true);
    }

    void OnEnable()
    {
        if (LogicCrossMenu.Instance != null)
        {
            LogicCrossMenu.Instance.Block();
        }
        MANInputBackManager.Instance.RegisterAction(CloseWindow);
    }

    void OnDisable()
    {
        if (LogicCrossMenu.Instance != null)
        {
            LogicCrossMenu.Instance.UnBlock();
        }
        sorryGuys.gameObject.SetActive(false);
        loadTint.gameObject.SetActive(false);
    }

    void CloseWindow()
    {
        MANInputBackManager.Instance.DestroyLast(CloseWindow);
        this.gameObject.SetActive(false);
    }

    void ClickToShop() {
        if (GUIUpperPanel.Instance != null) {
            GUIUpperPanel.Instance.OpenWindowShop(GUIShopPanel.eTypePanel.Premium, 0, SCRShopMagazine.eTypeShopBuy.Coins);
        }
        else {
            // With no upper panel in this scene, the shop to open is stored and the CrossMenu
            // scene is loaded instead.
            GUIUpperPanel.OpenInAwake = GUIShopPanel.eTypePanel.Premium;
            MANGameManager.LoadScene(MANGameManager.eScenes.CrossMenu, true, true);
        }
        MANInputBackManager.Instance.DestroyLast(CloseWindow);
        this.gameObject.SetActive(false);
    }
}

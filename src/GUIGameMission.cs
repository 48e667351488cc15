/*
 * Shows the mission list. Init sizes the grid container for all configured missions, clones one
 * row per mission bound to its stored progress, and moves completed rows to the end. Each enable
 * registers Close with the back-button manager, refreshes every row and sorts again. A row's
 * OnComplete does the same sort and refresh.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GUIGameMission : MonoBehaviour
{
    public GUIGameMissionItem prototype;
    public Button closebtn, closebtnTab;

    public RectTransform containerObject;
    public System.Action onClose = () => { };
    public System.Action onClaim = () => { };

    private List<GUIGameMissionItem> items = new List<GUIGameMissionItem>();

    public void Start()
    {
        Init();
        // The close buttons are optional and are checked for null.
        if (closebtn != null)
            closebtn.onClick.AddListener(() => { Close(); });
        if (closebtnTab != null)
            closebtnTab.onClick.AddListener(() => { Close(); });
    }

    private void OnEnable()
    {
        MANInputBackManager.Instance.RegisterAction(Close);
        for (var i = 0; i < items.Count; i++)
        {
            items[i].Refresh();
        }
        SortingMission();
    }

    public void Close()
    {
        gameObject.SetActive(false);
        MANInputBackManager.Instance.DestroyLast(Close);
        onClose();
    }

    void SortingMission()
    {
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].isComplete)
            {
                // Sibling index items.Count is the last position among the rows plus the
                // prototype. Because rows are moved in list order, completed rows end up after the
                // rest, in their original order.
                items[i].gameObject.transform.SetSiblingIndex(items.Count);
            }
        }
    }

    public void Init()
    {
        var grid = containerObject.GetComponent<GridLayoutGroup>();
        // The height is the mission count times cell height plus spacing; 5 missions with 100-unit
        // cells and 10-unit spacing give 550.
        var sizeY = grid.cellSize.y*ConfigLoader.DailyMission.mission.Count +
                    grid.spacing.y*ConfigLoader.DailyMission.mission.Count;
        containerObject.sizeDelta = new Vector2(grid.cellSize.x, sizeY);

        foreach (var item in ConfigLoader.DailyMission.mission)
        {
            var go = Instantiate(prototype);
            go.transform.SetParent(prototype.transform.parent);
            go.transform.localScale = prototype.transform.localScale;
            go.transform.localPosition = new Vector3(go.transform.localPosition.x, go.transform.localPosition.y, 0);
            ProgressCokies.GameMission.GameMissionItem progress = ProgressCokies.gamesMission.GetMission(item.indexMission);
            // Completing one mission sorts and refreshes all rows, since its position and the
            // other rows can change.
            go.OnComplete += () =>
            {
                SortingMission();
                for (int i = 0; i < items.Count; i++)
                {
                    items[i].Refresh();
                }
            };
            go.Init(progress, item);
            items.Add(go);
        }

        SortingMission();
        // Sets the container's y back to 0 after it is resized.
        containerObject.transform.localPosition = new Vector3(containerObject.transform.localPosition.x, 0);
        prototype.gameObject.SetActive(false);
    }
}

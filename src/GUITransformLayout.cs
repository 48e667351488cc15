/*
 * Lays active children out in a row and lets one be picked. A click moves that child to the top of
 * the draw order and slides it to the layout's own x while growing it and fading the others out.
 * SetToAll plays the same animation backwards, and SetToAllInstantly snaps back. setting records
 * whether a child is picked, and animating blocks clicks mid-animation. Each child needs a Button,
 * Image, CanvasGroup and RectTransform.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class GUITransformLayout : MonoBehaviour
{
    public float spacing;

    [SerializeField]
    private float _offsetPosition;

    RectTransform rect;

    public delegate void OnChoosed(int index, bool reverse);
    public event OnChoosed onChoosed;

    private int lastIndex;

    private Vector3 needPosition;

    private bool setting = false;
    private bool animating = false;

    public bool isScale = false;
    public bool BlockPublicTransform = false;
    public bool isReward = false;
    public int clickId;

    [SerializeField]
    private GameObject RewardObject;

    void Start()
    {
        SetTransforms();

        for (int i = 0; i < transform.childCount; i++)
        {
            int index = i;
            transform.GetChild(i).GetComponent<UnityEngine.UI.Button>().onClick.AddListener(

            () =>
            {
                if (!animating && !setting)
                {
                    // setting is false whenever this runs, so a click always plays the forward
                    // pick; the reverse runs only through SetToAll.
                    StartCoroutine(ClickedElement(index, setting));
                }
            }
            );
        }
    }

    public void MoveElementInstantly(int index)
    {
        if (!animating && !setting)
        {
            StartCoroutine(ClickedElement(index, setting));
        }
    }

    System.Collections.IEnumerator ClickedElement(int index, bool reverse)
    {
        BlockPublicTransform = true;

        setting = !setting;
        animating = true;

        lastIndex = index;

        if (onChoosed != null)
            onChoosed(index, reverse);

        for (int i = 0; i < transform.childCount; i++)
        {
            // While a child is picked, only that child still receives clicks; in reverse, all
            // children do again.
            transform.GetChild(i).GetComponent<UnityEngine.UI.Image>().raycastTarget = reverse || index == i;
        }

        if (!reverse)
        {

            needPosition = transform.GetChild(index).position;

        }

        // Forward moves the picked child to the last sibling index so it draws on top, and reverse
        // moves it back. With four children and index 1, forward moves child 1 to slot 3, and
        // reverse moves child 3 back to slot 1.
        int needIndex = reverse ? index : (transform.childCount - 1);

        int currentSibl = reverse ? transform.childCount - 1 : index;

        transform.GetChild(currentSibl).SetSiblingIndex(needIndex);

        float time = 0.2F;

        float current = 0F;

        while (current < time)
        {
            current += Time.deltaTime;

            // Reverse counts curTime down from 0.2 s. Lerp clamps its factor to 0..1, so
            // overshooting on the last frame still ends exactly at the start or end state.
            float curTime = reverse ? time - current : current;

            for (int i = 0; i < transform.childCount; i++)
            {
                Transform childTransform = transform.GetChild(i);

                if (i == needIndex)
                {
                    childTransform.transform.position = Vector3.Lerp(needPosition, new Vector3(transform.position.x, needPosition.y, needPosition.z), curTime / time);
                    childTransform.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * 1.1F, curTime / time);

                    continue;
                }

                childTransform.GetComponent<CanvasGroup>().alpha = Mathf.Lerp(1, 0, curTime / time);

            }

            yield return new WaitForEndOfFrame();
        }

        animating = false;

        BlockPublicTransform = false;
    }

    void Update()
    {
        // In the editor the row is laid out every frame, so changes to spacing show without
        // entering play mode.
        if (!Application.isPlaying)
            SetTransforms();
    }

    public void SetTransforms()
    {
        List<Transform> childs = Childs;

        // Centres the row on the layout plus _offsetPosition: three children with spacing 100 and
        // offset 0 get x = -100, 0 and 100. Only x is changed.
        float needPosition = (-(childs.Count - 1) * spacing / 2F) + _offsetPosition;

        for (int i = 0; i < childs.Count; i++)
        {
            Transform item = childs[i];
            item.GetComponent<RectTransform>().anchoredPosition = new Vector2(needPosition + spacing * i, item.GetComponent<RectTransform>().anchoredPosition.y);
        }
    }

    List<Transform> Childs
    {
        get
        {
            List<Transform> list = new List<Transform>();
            for (int i = 0; i < transform.childCount; i++)
            {
                if (transform.GetChild(i).gameObject.activeSelf)
                    list.Add(transform.GetChild(i));
            }

            return list;
        }
    }

    public void SetToAllInstantly()
    {
        if (!setting) return;

        StopAllCoroutines();
        animating = false;
        BlockPublicTransform = false;
		
        setting = false;
        isScale = false;
		
        // Runs only while a child is picked. Returns the picked child from the last sibling slot
        // to lastIndex, then restores position, scale, alpha, colour and raycast targets.
        transform.GetChild(transform.childCount - 1).SetSiblingIndex(lastIndex);

        if (!setting)
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                Transform childTransform = transform.GetChild(i);

                transform.GetChild(i).GetComponent<UnityEngine.UI.Image>().raycastTarget = true;

                if (i == lastIndex)
                {
                    childTransform.transform.position = needPosition;
                    childTransform.transform.localScale = Vector3.one;

                    continue;
                }

                childTransform.GetComponent<CanvasGroup>().alpha = 1;
                childTransform.GetComponent<UnityEngine.UI.Image>().color = Color.white;

            }

        }
    }

    public void SetToAll()
    {
        if (setting)
            StartCoroutine(ClickedElement(lastIndex, true));
    }
}

/*
 * Builds background layers that scroll with a camera at different rates and repeat sideways
 * without end. The static Init creates a "Parallax" parent at the camera and instantiates the
 * prefab under it. It sets the static MainCam and farCam before instantiating, because the
 * component's Awake reads them. The instance Init pushes the layers to far-plane depth, scales
 * them to the view, measures each layer's sprite bounds and prepares a spare copy. In each
 * LateUpdate, UpdateCam measures how far the camera moved, Drag moves the active parts, and
 * CheckBounds fills open edges with reused or new parts and switches off parts that left the view.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static SCRTasksRelations;

public class ParallaxManager : MonoBehaviour
{
    private static Camera MainCam;
    private static float farCam;
    private Vector3 beginScale;
    private float frustumHeight;


    #region [ Serializing Fields ]
    [Serializable]
    public class ParallaxItem
    {
        public GameObject decor;
        public Vector2 dragCoof;
        public float OffsetX;
        public float minY;
        public float maxY;
        public bool runFixedObject;

        public float speedFixedRun = 1;

        [HideInInspector] public List<ParallaxPart> decors = new List<ParallaxPart>();

        [HideInInspector] public float beginY = 0f;
        [HideInInspector] public float currentDragByY = 0f;
        [HideInInspector] public Bounds bounds;

        private Vector2 _position;

        public float FullWidth
        {
            get
            {
                return bounds.size.x;
            }
        }
        
        /// <summary>
        /// True when this part's right edge, pulled in by a margin of 5, lies left of the view's
        /// right edge, which means a neighbour is needed on the right. The view width is the height
        /// times the camera aspect.
        /// </summary>
        public bool OuOfRight(Camera follower, GameObject deco, float height)
        {
            float width = height * follower.aspect;
            return bounds.max.x + deco.transform.position.x - 5 < follower.transform.position.x + width / 2f;
        }
        /// <summary>
        /// Mirror of OuOfRight: true when the left edge, pushed in by 5, lies right of the view's
        /// left edge.
        /// </summary>
        public bool OuOfLeft(Camera follower, GameObject deco, float height)
        {
            float width = height * follower.aspect;
            return bounds.min.x + deco.transform.position.x + 5 > follower.transform.position.x - width / 2f;
        }
        
        public void MaxMinY(float beginScale)
        {
            beginY = decor.transform.localPosition.y - beginScale;
        }
        /// <summary>
        /// Adds vel·coof − vel to the accumulated vertical drag, clamps it to minY..maxY, and
        /// offsets it from beginY and the camera y. For example, vel 2 and coof 0.5 add −1.
        /// </summary>
        public float ClampedY(float pos, float vel, float coof, float camY)
        {
            float sum = vel * coof - vel;
            currentDragByY = Mathf.Clamp(currentDragByY + sum, minY, maxY);
            return beginY + currentDragByY + camY;
        }
        /// <summary>
        /// Returns the first inactive part so it can be reused, or null when every part is in use.
        /// </summary>
        public ParallaxPart DeactivatedPart
        {
            get
            {
                foreach (var item in decors)
                    if (!item.active)
                        return item;
                return null;
            }
        }

        /// <summary>
        /// True when the part's horizontal span overlaps the view's span at all.
        /// </summary>
        public bool OnVisible(Camera follower, GameObject deco, float height)
        {
            float width = height * follower.aspect;
            return bounds.max.x + deco.transform.position.x > follower.transform.position.x - width / 2 &&
                bounds.min.x + deco.transform.position.x < follower.transform.position.x + width / 2;
        }

    }
    /// <summary>
    /// One placed copy of a layer. Prev and Next link neighbouring copies, and a null link marks an
    /// open edge where CheckBounds may add a copy.
    /// </summary>
    public class ParallaxPart
    {
        public GameObject Decor;
        public ParallaxPart Next;
        public ParallaxPart Prev;

        public bool active;
    }
    #endregion

    public List<ParallaxItem> Decors = new List<ParallaxItem>();
    #region [ Private Fields ]
    /// <summary>
    /// Camera movement in world units since the previous frame, written by UpdateCam.
    /// </summary>
    private Vector2 CamVelocity = new Vector2();
    private Vector2 CamPrevPoint = new Vector2();

    #endregion
    #region [Initiation Functions]
    /// <summary>
    /// A null cam falls back to Camera.main. farCam sits 5 units inside the far clip plane.
    /// </summary>
    public static GameObject Init(Camera cam, GameObject deco)
    {
        MainCam = cam != null ? cam : Camera.main;
        GameObject parallaxObj = new GameObject("Parallax");

        farCam = MainCam.farClipPlane - 5f;
        GameObject decor = Instantiate(deco, parallaxObj.transform);

        parallaxObj.transform.localRotation = MainCam.transform.rotation;

        //Переносим задний фон к оси X окна перспективы
        parallaxObj.transform.position = MainCam.transform.position;
        decor.SetActive(true);
        return decor;
    }

    public static GameObject Init(Camera cam, string path)
    {
        GameObject decor = null;
        // A task with a parallax entry overrides path, and path is used only when no task is
        // found.
        var taskItem = ConfigLoader.TaskRelations.Task(MANBaseManager.taskId);

        if (taskItem != null)
        {
            decor = Resources.Load(ConfigLoader.Parallax.GetParallax(taskItem.idParallax)) as GameObject;
        }
        else
        {
            Debug.Log("Loading parallax on path " + path);
            decor = Resources.Load(path) as GameObject;
        }
        return Init(cam, decor);
    }
    /// <summary>
    /// Runs from Awake. The layer goes to depth farCam, and its scale makes 10 local units span the
    /// view height. For example, with a far plane at 1000 and a 60° field of view, farCam is 995,
    /// frustumHeight is about 1149 and the scale is about 115.
    /// </summary>
    public void Init()
    {

        if (MainCam == null)
        {
            Debug.LogError("There is no cam. Snapping to Main");
            MainCam = Camera.main;
        }
        //локальная позиция фонового объекта - далеко от камеры
        transform.localPosition = Vector3.forward * farCam;

        //вычисление геометрических характеристик
        frustumHeight = 2.0f * farCam * Mathf.Tan(Camera.main.fieldOfView * 0.5f * Mathf.Deg2Rad);

        float scale = frustumHeight / 10f;

        transform.localScale = Vector3.one * scale;

        beginScale = transform.lossyScale;
        // The orthographic size is multiplied by the same scale so it matches the enlarged layer.
        MainCam.orthographicSize *= beginScale.x;
        //Задаем ограничивающую коробку
        SetEdges();

        //Обрабатываем перемещение камеры
        CamPrevPoint = MainCam.transform.position;
    }


    /// <summary>
    /// Each layer's own decor becomes its first active part. Its bounds start from an empty Bounds
    /// at the origin and grow to cover every child sprite, measured relative to the decor's
    /// position.
    /// </summary>
    public void SetEdges()
    {
        foreach (var decor in Decors)
        {
            ParallaxPart newPart = SetNewItem(decor, decor.decor);
            newPart.active = true;

            SpriteRenderer[] renderers = decor.decor.GetComponentsInChildren<SpriteRenderer>();
            decor.bounds = new Bounds();


            foreach (var sprite in renderers)
            {
                Bounds itemSize = sprite.bounds;
                itemSize.center -= decor.decor.transform.position;
                decor.bounds.Encapsulate(itemSize);
            }
            // The camera's position in its own local space is the origin, so beginY ends up as the
            // decor's starting local y.
            var camLocalPoint = MainCam.transform.InverseTransformPoint(MainCam.transform.position);
            decor.MaxMinY(camLocalPoint.y);

            AddCopy(decor);
            // Widening the bounds after the copy is made makes FullWidth include OffsetX, so
            // neighbours are placed OffsetX apart.
            decor.bounds.max += Vector3.right * decor.OffsetX;
        }
    }
    /// <summary>
    /// Deactivates the part and unlinks it from both neighbours, so they become open edges that
    /// CheckBounds can fill again.
    /// </summary>
    public void RemovePart(ParallaxPart part)
    {

        part.active = false;
        part.Decor.SetActive(false);
        if (part.Next != null)
        {
            part.Next.Prev = null;
            part.Next = null;
        }
        if (part.Prev != null)
        {
            part.Prev.Next = null;
            part.Prev = null;
        }
    }

    /// <summary>
    /// Without a given decor, it clones the layer's original under the same parent. New parts start
    /// inactive.
    /// </summary>
    public ParallaxPart SetNewItem(ParallaxItem item, GameObject decor = null)
    {
        ParallaxPart part = new ParallaxPart();
        part.Decor = decor == null ? Instantiate(item.decor, item.decor.transform.parent) : decor;
        part.active = false;
        item.decors.Add(part);
        return part;
    }
    public void AddCopy(ParallaxItem item)
    {
        GameObject copy = Instantiate(item.decor, transform);
        copy.SetActive(false);
        this.SetNewItem(item, copy);
    }
    #endregion


    #region [SHIFT TO WORLDSPACE, NEED FOR LATE UPDATE]
    //с каждым новым кадром заново подсчитываем декорации, их состояния и смещения от камеры
   private void LateUpdate()
    {
        UpdateCam();
        Drag();
      CheckBounds();
    }
   
    private void UpdateCam()
    {

        // Keeps the parent at the camera's depth while leaving its x and y alone.
        transform.parent.position = new Vector3(transform.parent.position.x, transform.parent.position.y, MainCam.transform.position.z);

        CamVelocity.x = MainCam.transform.position.x - CamPrevPoint.x;
        CamVelocity.y = MainCam.transform.position.y - CamPrevPoint.y;
        CamPrevPoint = MainCam.transform.position;
    }
    /// <summary>
    /// Shifts each active part by camera velocity times dragCoof. Dividing by beginScale.x and the
    /// part's lossyScale.x converts world units to local units. A runFixedObject layer also drifts
    /// left by speedFixedRun per second.
    /// </summary>
    private void Drag()
    {
        var parentTransform = transform ;

        var camPosY = parentTransform.InverseTransformPoint(MainCam.transform.position).y;
        int deco = Decors.Count;
        for (int j = 0; j < deco; j++)
        {
            ParallaxItem item = Decors[j];

            int nextDecors = item.decors.Count;
            float? dragY = null;
            for (int i = 0; i < nextDecors; i++)
            {
                ParallaxPart part = item.decors[i];
                if (!part.active)
                    continue;

                Transform decorTransform = part.Decor.transform;
                Vector3 localS = decorTransform.lossyScale;
                Vector3 pos = decorTransform.localPosition;
                pos.x += CamVelocity.x * item.dragCoof.x / beginScale.x / localS.x - (item.runFixedObject ? item.speedFixedRun * Time.deltaTime : 0) * beginScale.x / localS.x;
                // Vertical drag is computed once per layer per frame. This keeps all parts at the
                // same y and stops ClampedY from adding its step once per part.
                if (dragY == null)
                    dragY = item.ClampedY(pos.y, CamVelocity.y / localS.y, item.dragCoof.y, camPosY);
                pos.y = dragY.Value;
                decorTransform.localPosition = pos;
            }
        }
    }

    private void WorldDrag()
    {
      
        foreach (var item in Decors)
            for (int i = 0; i < item.decors.Count; i++)
            {
                var part = item.decors[i];
                if (!part.active)
                    continue;
                
                //Это просто, чтобы рисовать траектории в Scene mode
                Debug.DrawLine(new Vector3(part.Decor.transform.position.x + item.bounds.max.x, 100, 0), new Vector3(part.Decor.transform.position.x + item.bounds.max.x, -100, 0), Color.red);

                Debug.DrawLine(new Vector3(part.Decor.transform.position.x + item.bounds.min.x, 100, 0), new Vector3(part.Decor.transform.position.x + item.bounds.min.x, -100, 0), Color.red);

                //Перемещаем часть Декорации
                Vector3 position = part.Decor.transform.position;
                Vector3 pos = position; pos = part.Decor.transform.position;
                pos.x += (CamVelocity.x * item.dragCoof.x / beginScale.x - (item.runFixedObject ?item.speedFixedRun * Time.deltaTime : 0) * beginScale.x);
                pos.y = item.ClampedY(pos.y, CamVelocity.y, item.dragCoof.y, MainCam.transform.position.y);
                part.Decor.transform.position = pos;
            }
    }
    //Проверка на необходимость новых декораций для заднего фона
    private void CheckBounds()
    {
        int decoLength = Decors.Count;
        for (int i = 0; i < decoLength; i++)
        {
            ParallaxItem item = Decors[i];
            int deco = item.decors.Count;
            for (int j = 0; j < deco; j++)
            {
                ParallaxPart part = item.decors[j];
                if (!part.active)
                    continue;

                if (part.Prev == null)
                    if (item.OuOfLeft(MainCam, part.Decor, frustumHeight))
                        GenerationPart(item, part, false);
                if (part.Next == null)
                    if (item.OuOfRight(MainCam, part.Decor, frustumHeight))
                        GenerationPart(item, part, true);
                if (!item.OnVisible(MainCam, part.Decor, frustumHeight))
                    RemovePart(part);
            }
        }
    }
    /// <summary>
    /// Reuses an inactive part when there is one, otherwise creates a new one. It places it one
    /// FullWidth to the right or left of part and links the two. For example, a part at x = 20 with
    /// FullWidth 50 gets a forward neighbour at 70.
    /// </summary>
    private void GenerationPart(ParallaxItem item, ParallaxPart part, bool forward = true)
    {
        ParallaxPart next = item.DeactivatedPart == null ? SetNewItem(item) : item.DeactivatedPart;
        next.Decor.SetActive(true);

        Transform nextTransform = next.Decor.transform;
        Vector3 partTransform = part.Decor.transform.position;
        if (forward)
        {
            partTransform += new Vector3(item.FullWidth, 0);
        }
        else
        {
            partTransform -= new Vector3(item.FullWidth, 0);
        }
        nextTransform.position = partTransform;

        if (forward)
        {
            next.Prev = part;
            part.Next = next;
        }
        else
        {
            next.Next = part;
            part.Prev = next;
        }
        next.active = true;
    }
    #endregion
    private void Awake()
    {
        Init();
    }
}

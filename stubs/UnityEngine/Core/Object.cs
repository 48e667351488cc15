// Stand-in for UnityEngine.Object: identity, names, "destroyed equals null", Destroy, Instantiate, FindObjectsOfType.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Imitates the lifetime and lookup rules of UnityEngine.Object: the destroyed flag makes an
    /// object equal null and false as a bool, and FindObjectsOfType walks PlayerLoop's GameObjects.
    /// In Unity, hideFlags changes how the editor shows and saves an object; in this stub the
    /// auto-property only stores the value.
    /// </summary>
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException() { }
        public MissingReferenceException(string message) : base(message) { }
    }

    public class Object
    {
        static int s_NextId;
        readonly int m_InstanceID = ++s_NextId;
        internal string m_Name = "";
        internal bool m_Destroyed;

        public HideFlags hideFlags { get; set; }

        public string name
        {
            get { Component c = this as Component; return c != null && c.m_GameObject != null ? c.m_GameObject.m_Name : m_Name; }
            set { Component c = this as Component; if (c != null && c.m_GameObject != null) c.m_GameObject.m_Name = value; else m_Name = value; }
        }

        public int GetInstanceID() { return m_InstanceID; }
        public override int GetHashCode() { return m_InstanceID; }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (o == null && other != null) return false;
            return this == o;
        }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = (object)x == null || x.m_Destroyed, yNull = (object)y == null || y.m_Destroyed;
            if (xNull || yNull) return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }
        public static implicit operator bool(Object exists) { return (object)exists != null && !exists.m_Destroyed; }

        public static void Destroy(Object obj, float t = 0f) { if (obj) PlayerLoop.ScheduleDestroy(obj, t); }
        public static void DestroyImmediate(Object obj) { if (obj) PlayerLoop.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            Component c = target as Component;
            GameObject go = c != null ? c.gameObject : target as GameObject;
            if (!go) return;
            if (go.transform.parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
            go.m_Scene = SceneManager.s_DontDestroy;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        public static Object FindObjectOfType(Type type)
        {
            Object[] all = FindObjectsOfType(type);
            return all.Length > 0 ? all[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object { return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o); }

        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject go in PlayerLoop.s_Objects)
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.m_Components) if (type.IsInstanceOfType(c)) found.Add(c);
            }
            return found.ToArray();
        }

        public static Object Instantiate(Object original) { return Clone(original, null, false, Vector3.zero, Quaternion.identity); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false, Vector3.zero, Quaternion.identity); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, false, Vector3.zero, Quaternion.identity); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, null, true, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Clone(original, parent, true, position, rotation); }

        // Clones the whole hierarchy; fields are copied as Unity copies them (see FieldSerializer.CopyFields), and
        // references to objects inside the original hierarchy are pointed at their counterparts in the clone.
        static Object Clone(Object original, Transform parent, bool pose, Vector3 position, Quaternion rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            Component comp = original as Component;
            GameObject src = comp != null ? comp.gameObject : original as GameObject;
            if (src == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                FieldSerializer.CopyFields(original, copy, null, 0);
                copy.m_Name = original.name + "(Clone)";
                if (copy is ScriptableObject) ScriptableObject.Awaken((ScriptableObject)copy);
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject go = CloneTree(src, map);
            go.m_Name = src.m_Name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component) FieldSerializer.CopyFields(pair.Key, pair.Value, map, 0);
            Transform t = go.transform;
            if (parent != null) t.Attach(parent);
            else { t.m_LocalPosition = src.transform.position; t.m_LocalRotation = src.transform.rotation; }
            if (pose) { t.position = position; t.rotation = rotation; }
            PlayerLoop.Refresh(go);
            return comp != null ? map[comp] : go;
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.m_Name, src.transform is RectTransform);
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.m_Tag = src.m_Tag;
            go.layer = src.layer;
            Transform from = src.transform, to = go.transform;
            to.m_LocalPosition = from.m_LocalPosition;
            to.m_LocalRotation = from.m_LocalRotation;
            to.m_LocalScale = from.m_LocalScale;
            map[src] = go;
            map[from] = to;
            foreach (Component c in src.m_Components.ToArray())
                if (!(c is Transform)) map[c] = go.NewComponent(c.GetType());
            foreach (Transform child in from.m_Children.ToArray()) CloneTree(child.gameObject, map).transform.Attach(to);
            return go;
        }
    }
}

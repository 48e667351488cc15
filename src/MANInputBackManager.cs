/*
 * Keeps a stack of back actions and, on Escape, runs the most recently registered one unless
 * blockBacks is set; the game manager sets that flag during scene transitions.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class MANInputBackManager : MonoBehaviour
{

    public bool blockBacks;

    #region Fields
    private static MANInputBackManager _instance;
    [SerializeField]
    private List<Action> escapes = new List<Action>();
    #endregion


    #region Intialization
    public static MANInputBackManager Instance
    {
        get
        {
            if (_instance == null)
            {
                var obj = new GameObject("_InputBackManager");
                _instance = obj.AddComponent<MANInputBackManager>();
                // Created on first access and kept across scene loads.
                DontDestroyOnLoad(obj);
            }
            return _instance;
        }
    }

    #endregion

    #region Back logic
	Action LastAction;
    public void RegisterAction(Action callback)
    {
        escapes.Add(callback);
    }

    public void DestroyLast(Action action)
    {
        escapes.Remove(action);
    }

    public List<Action> Escapes { get { return escapes; } }

    public void DestroyAll()
    { 
        escapes.Clear();
    }

    /// <summary>
    /// Does nothing on an empty list.
    /// </summary>
    void RemoteLast()
    {
        if (escapes.Count == 0)
            return;

        escapes.RemoveAt(escapes.Count - 1);
    }

    void Update()
    {
        if (blockBacks)
            return;
		
        if (Input.GetKeyDown(KeyCode.Escape) && escapes.Count > 0)
        {
		// The action runs but stays on the list; callers remove it with DestroyLast or DestroyAll.
		Action act = escapes [escapes.Count - 1];
		LastAction = act;
            
		if (act != null)
			{
				MusicManager.SetButtonMusic ();
				act ();
			} 

        }
    }
    #endregion
}

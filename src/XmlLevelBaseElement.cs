/*
 * Component holding a list of TargetObjectXmlLevel entries, each pairing a GameObject with an
 * index and a level number.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class XmlLevelBaseElement : MonoBehaviour
{
    public List<TargetObjectXmlLevel> levelObj = new List<TargetObjectXmlLevel>();
}

[Serializable]
public class TargetObjectXmlLevel
{
    public int index;
    public int level;
    public GameObject obj;

    /// <summary>
    /// The parameters run index, object, level, which differs from the order of the fields.
    /// </summary>
    public TargetObjectXmlLevel(int _index, GameObject _obj, int _level)
    {
        index = _index;
        obj = _obj;
        level = _level;
    }
}

/*
 * Empty MonoBehaviour whose Start and Update hooks contain no code.
 */
using UnityEngine;

public class CONAllyControlls : MonoBehaviour
{
    #region unity event
    private void Start()
    {
    }

    private void Update()
    {
    }

    #endregion
}

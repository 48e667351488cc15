/*
 * Declares an empty MonoBehaviour with no fields or methods, so attaching it adds no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using AssemblyCSharp;

public class DPWallet:MonoBehaviour
{
}

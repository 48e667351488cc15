/*
 * Dialog outcomes YES, NO, RATED, REMIND and DECLINED, numbered 0 to 4 in the order listed.
 */
using UnityEngine;


public enum IOSDialogResult {
	YES,
	NO,
	RATED,
	REMIND,
	DECLINED	
}

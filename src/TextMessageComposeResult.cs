/*
 * Results of composing a text message: cancelled, sent, failed, or not supported by the device.
 */
using UnityEngine;

public enum TextMessageComposeResult  {
		Cancelled,
		Sent,
		Failed,
		NotSupportedByDevice
	}

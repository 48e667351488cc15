/*
 * Opens the device's mail client with a prefilled feedback message. The subject and body are
 * URL-escaped. The body gets the device model and OS appended below a separator line, and a
 * placeholder prompt is used when no body is passed.
 */
using UnityEngine;

public class RateFeedback : MonoBehaviour {
	public static void EmailUs(string subject = "FEEDBACK/SUGGESTION", string body="")
	{
		string email = "support@feedback.example";
		subject = MyEscapeURL(subject);
		body = MyEscapeURL((string.IsNullOrEmpty(body) ? "Please Enter your message here" : body) + "\n\n\n\n________\n\nPlease Do Not Modify This\n\nModel: " + SystemInfo.deviceModel + "\n\nOS: " + SystemInfo.operatingSystem + "\n\n________");
		Application.OpenURL ("mailto:" + email + "?subject=" + subject + "&body=" + body);
	}

	private static string MyEscapeURL (string url)
	{
		// EscapeURL turns spaces into '+', which a mailto client shows as a literal plus, so each
		// '+' becomes %20; a real plus in the text was already escaped to %2B and is left alone.
		return WWW.EscapeURL(url).Replace("+","%20");
	}
}

/// <summary>
/// Editor notification kinds Message, Achievement, Leaderboards and Error, numbered from 0.
/// </summary>
public enum SA_EditorNotificationType {
	Message,
	Achievement,
	Leaderboards,
	Error
}

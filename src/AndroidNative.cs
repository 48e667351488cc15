/*
 * Value sets for the FB_, GK_ and ISN_ families: request states, gender, HTTP methods,
 * permissions, image sizes, match and player states, time spans and image sources. Several of them
 * pin explicit integers, and those values must stay as they are.
 */
using UnityEngine;

public enum FB_AppRequestState {Pending, Deleted}
/// <summary>
/// Starts at 1, so a default-initialised FB_Gender is 0 and matches neither member.
/// </summary>
public enum FB_Gender {Male = 1, Female = 2}
public enum FB_HttpMethod {GET,POST,DELETE}
public enum FB_PermissionStatus {Granted, Declined}
public enum FB_ProfileImageSize {large, normal, small, square}
public enum FB_RequestActionType {Send, AskFor, Turn, Undefined}
/// <summary>
/// FRIENDS is 0, so default(GK_CollectionType) is FRIENDS even though GLOBAL is listed first.
/// </summary>
public enum GK_CollectionType {GLOBAL = 1, FRIENDS = 0}
public enum GK_InviteRecipientResponse {Accepted, Declined, Failed, Incompatible, UnableToConnect, NoAnswer}
public enum GK_MatchSendDataMode {RELIABLE, UNRELIABLE}
public enum GK_MatchType {TurnBased, RealTime}
public enum GK_PhotoSize {GKPhotoSizeSmall, GKPhotoSizeNormal}
public enum GK_PlayerConnectionState {Unknown, Connected, Disconnected}
/// <summary>
/// Values count up from TODAY (0) to ALL_TIME (2), the reverse of the order they are listed in.
/// </summary>
public enum GK_TimeSpan {ALL_TIME = 2, WEEK = 1, TODAY = 0}
public enum GK_TurnBasedMatchOutcome {None, Quit, Won, Lost, Tied, TimeExpired, First, Second, Third, Fourth}
public enum GK_TurnBasedMatchStatus {Unknown, Open, Ended, Matching}
public enum GK_TurnBasedParticipantStatus {Unknown, Invited, Declined, Matching, Active, Done}
public enum ISN_ImageSource { Library, Album, Camera}

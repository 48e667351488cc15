// Stands in for the AppsFlyer Unity plugin: src only declares a field of AppsFlyerTrackerCallbacks and
// calls nothing on it, so there is nothing to record.
public class AppsFlyerTrackerCallbacks
{
}

// The in-app products the shop sells (InAppManager names their store product ids).
public class InAppSettings
{
	public enum Purchases
	{
		Premium1,
		Premium2,
		Premium3,
		Premium4
	}
}

/*
 * The control schemes, as the ints kept in progressGame.controls and taken by
 * LogicHUDController.ChangeControls: 0 swipes, 1 and 2 the two button layouts.
 */
public static class CarControllSwitch
{
	public static class ControllType
	{
		public const int Joystick = 1;
	}
}

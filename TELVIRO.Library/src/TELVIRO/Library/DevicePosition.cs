/*
 * Device positions, numbered 0 to 3 in order: Top, Left, Right, Custom.
 */
namespace TELVIRO.Library
{
	public enum DevicePosition
	{
		Top,
		Left,
		Right,
		Custom
	}
}

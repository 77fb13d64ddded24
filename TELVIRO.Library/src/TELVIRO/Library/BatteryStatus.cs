/*
 * Battery charge levels, where Normal is pinned to 15, so Low is 0 and Full is 16.
 */
namespace TELVIRO.Library
{
	public enum BatteryStatus
	{
		Low,
		Normal = 15,
		Full
	}
}

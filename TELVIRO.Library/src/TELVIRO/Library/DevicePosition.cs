namespace TELVIRO.Library
{
	/// <summary>
	/// Underlying values follow declaration order, Top 0 through Custom 3.
	/// </summary>
	public enum DevicePosition
	{
		// Token: 0x04000016 RID: 22
		Top,
		// Token: 0x04000017 RID: 23
		Left,
		// Token: 0x04000018 RID: 24
		Right,
		// Token: 0x04000019 RID: 25
		Custom
	}
}

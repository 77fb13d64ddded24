namespace TELVIRO.Library
{
	// Token: 0x0200000B RID: 11
	public enum BatteryStatus
	{
		// Token: 0x04000010 RID: 16
		Low,
		// Token: 0x04000011 RID: 17
		Normal = 15,
		Full
	}
}

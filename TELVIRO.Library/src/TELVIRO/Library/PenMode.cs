namespace TELVIRO.Library
{
	// Token: 0x02000022 RID: 34
	public enum PenMode
	{
		// Token: 0x04000054 RID: 84
		Mouse = 2,
		// Token: 0x04000055 RID: 85
		Pen = 1,
		Stroke = 3
	}
}

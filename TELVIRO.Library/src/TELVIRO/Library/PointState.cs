using System.Drawing.Printing;
using System.Runtime.InteropServices;

namespace TELVIRO.Library
{
	// Token: 0x02000026 RID: 38
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct PointState
	{
		// Token: 0x04000060 RID: 96
		public short State;

		// Token: 0x04000061 RID: 97
		public short x;

		// Token: 0x04000062 RID: 98
		public short y;
	}
}

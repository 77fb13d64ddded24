using System.Drawing.Printing;
using TELVIRO.Library;
using System.Security.Cryptography;
using System.IO.Compression;

namespace TELVIRO.Library.Internal
{
	// Token: 0x02000023 RID: 35
	public struct HardwareInput
	{
		// Token: 0x04000056 RID: 86
		private int message;

		// Token: 0x04000057 RID: 87
		private short paramLow;

		// Token: 0x04000058 RID: 88
		private short paramHigh;
	}
}

using System.Drawing;
using System.Drawing.Drawing2D;

namespace PenDevice
{
	// Token: 0x02000024 RID: 36
	internal interface IPenDevice
	{
		// Token: 0x060000B6 RID: 182
		void Connect();

		// Token: 0x060000B7 RID: 183
		void Disconnect();

		// Token: 0x060000B8 RID: 184
		void Reset();

		// Token: 0x060000B9 RID: 185
		void Calibrate();

		// Token: 0x060000BA RID: 186
		bool IsConnected();

		// Token: 0x060000BB RID: 187
		byte[] ReadReport();

		// Token: 0x060000BC RID: 188
		int GetBatteryLevel();

		// Token: 0x060000BD RID: 189
		int GetDeviceId();

		// Token: 0x060000BE RID: 190
		int GetSampleRate();

		// Token: 0x060000BF RID: 191
		string GetSerialNumber();

		// Token: 0x060000C0 RID: 192
		void ClearBuffer();

		// Token: 0x060000C1 RID: 193
		void SetLed(byte r);

		// Token: 0x060000C2 RID: 194
		void ApplyTransform(Matrix m);

		// Token: 0x060000C3 RID: 195
		void ApplyTransform(Point[] points, Point[] types);

		// Token: 0x060000C4 RID: 196
		void ApplyTransform(int pen, int x, int y, int width, int height, int hdc);

		// Token: 0x060000C5 RID: 197
		void Shutdown();

		// Token: 0x060000C6 RID: 198
		void SetPenMode(int width);

		// Token: 0x060000C7 RID: 199
		bool SelectBrush(byte red, byte green);

		// Token: 0x060000C8 RID: 200
		Point GetCursorPosition(int x, int y);
	}
}

using System.Drawing;
using System.Drawing.Drawing2D;

namespace PenDevice
{
	internal interface IPenDevice
	{
		void Connect();

		void Disconnect();

		void Reset();

		void Calibrate();

		bool IsConnected();

		byte[] ReadReport();

		int GetBatteryLevel();

		int GetDeviceId();

		int GetSampleRate();

		string GetSerialNumber();

		void ClearBuffer();

		void SetLed(byte r);

		void ApplyTransform(Matrix m);

		void ApplyTransform(Point[] points, Point[] types);

		void ApplyTransform(int pen, int x, int y, int width, int height, int hdc);

		void Shutdown();

		void SetPenMode(int width);

		bool SelectBrush(byte red, byte green);

		Point GetCursorPosition(int x, int y);
	}
}

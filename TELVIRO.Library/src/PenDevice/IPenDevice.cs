/*
 * Declares what a pen input device offers its callers: connecting and resetting it, reading raw
 * reports as byte arrays, status queries such as battery level and serial number, LED and pen mode
 * settings, and coordinate transforms.
 */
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

		void SetLed(byte value);

		void ApplyTransform(Matrix m);

		void ApplyTransform(Point[] before, Point[] after);

		void ApplyTransform(int x1, int y1, int x2, int y2, int x3, int y3);

		void Shutdown();

		void SetPenMode(int mode);

		bool SelectBrush(byte red, byte green);

		Point GetCursorPosition(int x, int y);
	}
}

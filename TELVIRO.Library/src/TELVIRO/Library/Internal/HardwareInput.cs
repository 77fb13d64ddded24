/*
 * Holds one input message as a private int followed by two private shorts, a low and a high
 * parameter.
 */
using System.Drawing.Printing;
using TELVIRO.Library;
using System.Security.Cryptography;
using System.IO.Compression;

namespace TELVIRO.Library.Internal
{
	public struct HardwareInput
	{
		private int message;

		private short paramLow;

		private short paramHigh;
	}
}

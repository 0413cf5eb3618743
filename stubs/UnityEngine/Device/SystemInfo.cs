// Stand-in for the game engine's SystemInfo: plain values describing an Android phone; the processor
// count comes from this machine.
using System;
using UnityEngine.Rendering;

namespace UnityEngine
{
	/// <summary>
	/// Every value here is fixed no matter which machine runs the code, except processorCount,
	/// which comes from Environment.ProcessorCount. Unity reads all of these from the device.
	/// </summary>
	public static class SystemInfo
	{
		public static string deviceModel { get { return "Stand-in Phone"; } }
		public static string deviceName { get { return "<unknown>"; } }
		public static DeviceType deviceType { get { return DeviceType.Handheld; } }
		public static string operatingSystem { get { return "Android OS 9 / API-28"; } }
		public static int systemMemorySize { get { return 3072; } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
		public static int processorFrequency { get { return 2000; } }
		public static string processorType { get { return "ARM64 FP ASIMD AES"; } }
		public static bool supportsAccelerometer { get { return true; } }
		public static int graphicsDeviceID { get { return 0; } }
		public static string graphicsDeviceName { get { return "Stand-in GPU"; } }
		public static GraphicsDeviceType graphicsDeviceType { get { return GraphicsDeviceType.OpenGLES3; } }
		public static string graphicsDeviceVendor { get { return "Stand-in"; } }
		public static int graphicsMemorySize { get { return 512; } }
		public static bool graphicsMultiThreaded { get { return false; } }
		public static int graphicsShaderLevel { get { return 35; } }
		public static int maxTextureSize { get { return 4096; } }
	}
}

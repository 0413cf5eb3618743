// Stand-in for the game engine's AndroidJavaObject: a handle to a Java object on the device. There is
// no Java here: calls do nothing and answer the type's default (an empty string for a string, an empty
// array for an array), except that a call answering a Java object answers another stand-in handle, so
// the callers' chains of calls keep working. The QA automation plugin (com.dalratec.GCAutomation)
// answers from EngineLoop.QAToolkitPath: available while that folder exists, and its path. The ad
// network's plugin (com.dalratec.GCIronSourceAndroid) answers through IronSourceDevicePlugin. The
// maker's device plugin (com.dalratec.DeviceUtilities) answers whether a folder's disk has the room
// asked for from this machine's disk.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		readonly string m_class_name;

		public AndroidJavaObject(string className, params object[] args)
		{
			m_class_name = className;
		}

		public void Call(string methodName, params object[] args)
		{
			if (m_class_name == IronSourceDevicePlugin.INSTANCE) IronSourceDevicePlugin.call(methodName, args);
		}
		public T Call<T>(string methodName, params object[] args) { return answer<T>(methodName, args); }
		public void CallStatic(string methodName, params object[] args) { }
		public T CallStatic<T>(string methodName, params object[] args) { return answer<T>(methodName, args); }
		public T Get<T>(string fieldName) { return answer<T>(fieldName, null); }
		public T GetStatic<T>(string fieldName) { return answer<T>(fieldName, null); }

		public void Dispose() { }

		T answer<T>(string member, object[] args)
		{
			if (m_class_name == "com.dalratec.DeviceUtilities" && member == "is_enough_space_available") {
				return (T)(object)(new System.IO.DriveInfo(System.IO.Path.GetFullPath((string)args[0])).AvailableFreeSpace >= (long)args[1]);
			}
			if (m_class_name == "com.dalratec.GCAutomation") {
				if (member == "is_qatoolkit_available") return (T)(object)(EngineLoop.QAToolkitPath != null && System.IO.Directory.Exists(EngineLoop.QAToolkitPath));
				if (member == "get_qatoolkit_path") return (T)(object)(EngineLoop.QAToolkitPath ?? string.Empty);
			}
			if (m_class_name == IronSourceDevicePlugin.INSTANCE && IronSourceDevicePlugin.answer(member) is T plugin_answer) return plugin_answer;
			if (typeof(T) == typeof(AndroidJavaClass)) return (T)(object)new AndroidJavaClass(m_class_name + "." + member);
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(m_class_name + "." + member);
			if (typeof(T) == typeof(string)) return (T)(object)string.Empty;
			if (typeof(T).IsArray) return (T)(object)Array.CreateInstance(typeof(T).GetElementType(), 0);
			return default(T);
		}
	}
}

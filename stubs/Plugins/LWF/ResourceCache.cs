// Stand-in for LWF's Unity resource cache: keeps the bytes of each movie file read, by path.
using System.Collections.Generic;
using System.IO;

namespace LWF.UnityRenderer
{
	public class ResourceCache
	{
		static readonly ResourceCache s_Instance = new ResourceCache();
		readonly Dictionary<string, byte[]> m_Data = new Dictionary<string, byte[]>();

		public static ResourceCache SharedInstance()
		{
			return s_Instance;
		}

		public void UnloadAll()
		{
			m_Data.Clear();
		}

		// The file's bytes (read once), or null when there is no such file.
		internal byte[] Get(string file)
		{
			byte[] data;
			if (!m_Data.TryGetValue(file, out data) && File.Exists(file))
			{
				data = File.ReadAllBytes(file);
				m_Data[file] = data;
			}
			return data;
		}
	}
}

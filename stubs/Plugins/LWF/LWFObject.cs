// Stand-in for LWF's Unity component (LWFObject): loads a movie file from StreamingAssets/, calls
// its load callbacks, raises movie events to the handlers set by name and, with auto update on,
// plays the movie's timeline each frame. Nothing is drawn.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace LWF
{
	public class LWFObject : MonoBehaviour
	{
		public string lwfName;
		public LWF lwf;

		bool m_bAutoUpdate = true;
		readonly List<System.Action<LWFObject>> m_LoadCallbacks = new List<System.Action<LWFObject>>();
		readonly Dictionary<string, EventHandler> m_Handlers = new Dictionary<string, EventHandler>();

		public void AddLoadCallback(System.Action<LWFObject> callback)
		{
			m_LoadCallbacks.Add(callback);
		}

		public void SetEventHandler(string eventName, EventHandler handler)
		{
			m_Handlers[eventName] = handler;
		}

		public void SetAutoUpdate(bool autoUpdate)
		{
			m_bAutoUpdate = autoUpdate;
		}

		// Nothing is drawn either way.
		public void UseDrawMeshRenderer()
		{
		}

		// Loads StreamingAssets/<path> (".lwf" added when the name has no extension). A missing
		// file logs an error and never calls back.
		public void Load(string path, string texturePrefix, string fontPrefix)
		{
			string file = Path.Combine(Application.streamingAssetsPath, path);
			if (!Path.HasExtension(file)) file += ".lwf";
			if (UnityRenderer.ResourceCache.SharedInstance().Get(file) == null)
			{
				Debug.LogError("LWF: cannot load " + file);
				return;
			}
			lwf = new LWF(Raise);
			foreach (var callback in m_LoadCallbacks.ToArray()) callback(this);
		}

		// Loads on the next frame.
		public IEnumerator AsyncLoad(string path, string texturePrefix, string fontPrefix)
		{
			yield return null;
			Load(path, texturePrefix, fontPrefix);
		}

		void Raise(string eventName, Movie movie)
		{
			EventHandler handler;
			if (m_Handlers.TryGetValue(eventName, out handler)) handler(movie, null);
		}

		void Update()
		{
			if (lwf != null && m_bAutoUpdate) lwf.rootMovie.Advance(Time.deltaTime);
		}
	}
}

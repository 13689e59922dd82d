// Stand-in for the Unity engine's ScriptableObject (a data asset) and TextAsset (a text or bytes file).
using System;
using System.Text;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public ScriptableObject() { }

		public static ScriptableObject CreateInstance(Type type)
		{
			if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract) return null;
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.Enable();
			return so;
		}
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

		// Awake and OnEnable, as the engine calls them when the object is created or loaded.
		internal void Enable()
		{
			Lifecycle.InvokeMessage(this, "Awake");
			Lifecycle.InvokeMessage(this, "OnEnable");
		}

		internal override void OnCloned()
		{
			Serialization.DeepCopyFields(this);
			Lifecycle.InvokeMessage(this, "OnEnable");
		}
	}

	public class TextAsset : Object
	{
		string m_Text;
		byte[] m_Bytes;

		public TextAsset() : this("") { }
		public TextAsset(string text) { m_Text = text ?? ""; }
		internal TextAsset(byte[] bytes) { m_Bytes = bytes; }

		public string text => m_Text ??= Encoding.UTF8.GetString(m_Bytes);
		public byte[] bytes => m_Bytes ??= Encoding.UTF8.GetBytes(m_Text);
		public override string ToString() => text;
	}
}

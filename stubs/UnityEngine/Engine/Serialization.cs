// Part of the engine stand-in: Unity-like serialization for Resources' JSON: fields only (public ones
// without [NonSerialized], non-public ones with [SerializeField]); on the engine's own component types,
// their settable public properties. A string where an asset is expected is a Resources path.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	/// <summary>
	/// Differs from Unity by dropping every compiler-generated field, so an auto-property's backing
	/// field marked [field: SerializeField] is never read, written or copied here. Unity serializes
	/// such backing fields.
	/// </summary>
	internal static class Serialization
	{
		internal static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
		{
			ContractResolver = new UnityContractResolver(),
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			MissingMemberHandling = MissingMemberHandling.Ignore,
			MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
			NullValueHandling = NullValueHandling.Include,
			Converters = { new AssetReferenceConverter() },
		});

		internal static bool IsSerializedField(FieldInfo f)
		{
			if (f.IsStatic || f.IsLiteral || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			if (f.IsDefined(typeof(CompilerGeneratedAttribute), false)) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
		}

		/// Sets the fields of target from a JSON object (the "$type" entry is ignored here).
		internal static void Populate(object target, JObject json)
		{
			var copy = (JObject)json.DeepClone();
			copy.Remove("$type");
			using (JsonReader r = copy.CreateReader()) Serializer.Populate(r, target);
		}

		internal static object ToObject(JToken token, Type type) => token.ToObject(type, Serializer);

		// Deep copy of the serialized data of a cloned object: lists, arrays and [Serializable] classes are
		// copied; references to engine objects stay shared.
		internal static void DeepCopyFields(object target)
		{
			var seen = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			for (Type t = target.GetType(); t != null && t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (IsSerializedField(f)) f.SetValue(target, Copy(f.GetValue(target), seen));
		}

		static object Copy(object v, Dictionary<object, object> seen)
		{
			if (v == null || v is string || v is Object || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
			if (seen.TryGetValue(v, out object done)) return done;
			Type t = v.GetType();
			if (v is Array a)
			{
				var na = (Array)a.Clone();
				seen[v] = na;
				for (int i = 0; i < na.Length; i++) na.SetValue(Copy(a.GetValue(i), seen), i);
				return na;
			}
			if (v is IList list && t.IsGenericType)
			{
				var nl = (IList)Activator.CreateInstance(t);
				seen[v] = nl;
				foreach (object e in list) nl.Add(Copy(e, seen));
				return nl;
			}
			// A struct comes back as the same value, so a list held inside a serialized struct
			// stays shared between the original and the clone. Unity's Instantiate goes through
			// serialization, which gives the clone its own copy of a [Serializable] struct's
			// nested lists.
			if (t.IsValueType || !t.IsDefined(typeof(SerializableAttribute), false) || t.Assembly == typeof(object).Assembly) return v;
			object n = RuntimeHelpers.GetUninitializedObject(t);
			seen[v] = n;
			for (Type c = t; c != null && c != typeof(object); c = c.BaseType)
				foreach (FieldInfo f in c.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					f.SetValue(n, IsSerializedField(f) ? Copy(f.GetValue(v), seen) : f.GetValue(v));
			return n;
		}

		class UnityContractResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				var members = new List<MemberInfo>();
				var names = new HashSet<string>();
				for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (IsSerializedField(f) && names.Add(f.Name)) members.Add(f);
					if (t.Assembly == typeof(Object).Assembly && typeof(Component).IsAssignableFrom(t) && t != typeof(Component) && t != typeof(Transform))
						foreach (PropertyInfo p in t.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
							if (p.CanWrite && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0 && names.Add(p.Name)) members.Add(p);
				}
				return members;
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty p = base.CreateProperty(member, memberSerialization);
				p.Readable = true;
				p.Writable = true;
				p.Ignored = false;
				return p;
			}

			protected override JsonObjectContract CreateObjectContract(Type objectType)
			{
				JsonObjectContract c = base.CreateObjectContract(objectType);
				if (!objectType.IsAbstract && !objectType.IsInterface && c.DefaultCreator == null && !objectType.IsValueType)
				{
					ConstructorInfo ctor = objectType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
					c.DefaultCreator = ctor != null ? () => ctor.Invoke(null) : () => RuntimeHelpers.GetUninitializedObject(objectType);
					c.DefaultCreatorNonPublic = false;
				}
				return c;
			}
		}

		// Engine objects in JSON: a string is a Resources path (a Shader's is its name); an object is an inline
		// ScriptableObject (or the type its "$type" names).
		class AssetReferenceConverter : JsonConverter
		{
			public override bool CanConvert(Type objectType) => typeof(Object).IsAssignableFrom(objectType);
			public override bool CanWrite => false;
			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();

			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				JToken token = JToken.Load(reader);
				if (token.Type == JTokenType.Null) return null;
				if (token.Type == JTokenType.String)
				{
					string s = (string)token;
					if (string.IsNullOrEmpty(s)) return null;
					if (objectType == typeof(Shader)) return Shader.Find(s);
					return Resources.Load(s, objectType);
				}
				if (token is JObject jo)
				{
					Type t = objectType;
					if (jo["$type"] is JValue tv && EngineLoop.FindType((string)tv) is Type named && objectType.IsAssignableFrom(named)) t = named;
					if (typeof(ScriptableObject).IsAssignableFrom(t) && !t.IsAbstract)
					{
						var so = (ScriptableObject)Activator.CreateInstance(t, true);
						Populate(so, jo);
						so.Enable();
						return so;
					}
					if (typeof(Component).IsAssignableFrom(t) || t == typeof(GameObject)) return null;
					if (!t.IsAbstract)
					{
						var o = (Object)Activator.CreateInstance(t, true);
						Populate(o, jo);
						return o;
					}
				}
				return null;
			}
		}
	}
}

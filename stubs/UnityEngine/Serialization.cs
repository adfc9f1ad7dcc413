// Stand-in for Unity's serializer (engine): Instantiate's deep clone, the empty values Unity gives serialized fields, and JsonUtility.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
	// Serialized fields: public or [SerializeField], not static, readonly, const or [NonSerialized], of a type Unity serializes:
	// primitives, enums, strings, UnityEngine.Object references, [Serializable] classes/structs, and 1-D arrays/List<T> of those.
	// DateTime, dictionaries, delegates, interfaces and multi-dimensional arrays are not serialized.
	internal static class Serializer
	{
		const int MaxDepth = 10;
		static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

		internal static FieldInfo[] Fields(Type type)
		{
			if (cache.TryGetValue(type, out var f)) return f;
			var chain = new List<Type>();
			for (var t = type; t != null && t != typeof(Object) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType) chain.Insert(0, t);
			return cache[type] = chain.SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				.Where(x => !x.IsInitOnly && !x.IsNotSerialized && (x.IsPublic || x.IsDefined(typeof(SerializeField), true)) && IsSerializable(x.FieldType, false))
				.ToArray();
		}

		// Like Unity: the parameterless constructor (field initialisers run) if there is one.
		internal static object New(Type t) => t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
			? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);

		static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
		static Type ElementType(Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];

		internal static bool IsSerializable(Type t, bool inner)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return !inner && t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), true);
			if (IsList(t)) return !inner && IsSerializable(ElementType(t), true);
			if (t.IsAbstract || t.IsInterface || t.IsPointer || typeof(Delegate).IsAssignableFrom(t) || (t.Namespace ?? "").StartsWith("System")) return false;
			return (t.Attributes & TypeAttributes.Serializable) != 0;
		}

		// A copy as Unity's serializer makes it: references to objects in the map are remapped, others kept.
		static object Copy(object v, Dictionary<object, object> map, int depth)
		{
			if (v == null || v is string) return v;
			if (v is Object o) return map.TryGetValue(o, out var c) ? c : o;
			var t = v.GetType();
			if (t.IsPrimitive || t.IsEnum) return v;
			if (v is Array a)
			{
				var r = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) r.SetValue(Copy(a.GetValue(i), map, depth), i);
				return r;
			}
			if (v is IList l)
			{
				var r = (IList)Activator.CreateInstance(t);
				foreach (var e in l) r.Add(Copy(e, map, depth));
				return r;
			}
			if (depth >= MaxDepth) return null;
			var n = t.IsValueType ? v : New(t);
			CopyFields(v, n, map, depth + 1);
			return n;
		}

		static void CopyFields(object from, object to, Dictionary<object, object> map, int depth)
		{
			foreach (var f in Fields(from.GetType())) f.SetValue(to, Copy(f.GetValue(from), map, depth));
		}

		// Null serialized strings, arrays, lists and [Serializable] class fields become empty values, as Unity gives them.
		internal static void ApplyDefaults(object obj, int depth = 0)
		{
			if (depth >= MaxDepth) return;
			foreach (var f in Fields(obj.GetType()))
			{
				var t = f.FieldType;
				if (t.IsValueType || typeof(Object).IsAssignableFrom(t)) continue;
				var v = f.GetValue(obj);
				if (v == null)
				{
					v = t == typeof(string) ? "" : t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : New(t);
					f.SetValue(obj, v);
				}
				if (!(v is string) && !(v is IList)) ApplyDefaults(v, depth + 1);
			}
		}

		internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
		{
			if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo is null)
			{
				var clone = (Object)Activator.CreateInstance(original.GetType(), true);
				map[original] = clone;
				CopyFields(original, clone, map, 0);
				clone.name = original.name + "(Clone)";
				return clone;
			}
			var root = CloneTree(srcGo.transform, map);
			foreach (var kv in map)
				if (kv.Key is Component c)
				{
					CopyFields(c, kv.Value, map, 0);
					ApplyDefaults(kv.Value);
				}
			root.name = srcGo.name + "(Clone)";
			Transform t = root.transform, st = srcGo.transform;
			if (parent is not null)
			{
				t.m_Parent = parent;
				parent.children.Add(t);
			}
			if (position.HasValue) { t.position = position.Value; t.rotation = rotation.Value; }
			else if (worldStays) { t.position = st.position; t.rotation = st.rotation; }
			root.m_Scene = SceneManagement.SceneManager.creating;
			if (root.activeInHierarchy) Host.ActivationChanged(root, false);
			return (Object)map[original];
		}

		static GameObject CloneTree(Transform src, Dictionary<object, object> map)
		{
			var s = src.gameObject;
			var g = new GameObject(s.name) { tag = s.tag, layer = s.layer, m_Active = s.m_Active };
			map[s] = g;
			map[src] = g.transform;
			foreach (var c in s.components.Skip(1))
			{
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.go = g;
				g.components.Add(n);
				if (n is Behaviour b) Host.behaviours.Add(b);
				map[c] = n;
			}
			foreach (var child in src.children)
			{
				var ct = CloneTree(child, map).transform;
				ct.m_Parent = g.transform;
				g.transform.children.Add(ct);
			}
			return g;
		}
	}

	public static class JsonUtility
	{
		public static string ToJson(object obj) => ToJson(obj, false);
		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return "";
			var ms = new MemoryStream();
			using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				WriteObject(w, obj, 0);
			return Encoding.UTF8.GetString(ms.ToArray());
		}

		static IEnumerable<FieldInfo> Fields(Type t) => Serializer.Fields(t).Where(f => f.DeclaringType != typeof(Behaviour) && !Skipped(f.FieldType));
		/// <summary>
		/// This stub leaves out fields holding UnityEngine.Object references, or arrays and lists
		/// of them, while Unity's JsonUtility writes such references as instance IDs.
		/// </summary>
		static bool Skipped(Type t) => typeof(Object).IsAssignableFrom(t) || ((t.IsArray || t.IsGenericType) && t.GetGenericArguments().Concat(new[] { t.GetElementType() }).Any(e => e != null && typeof(Object).IsAssignableFrom(e)));

		static void WriteObject(Utf8JsonWriter w, object o, int depth)
		{
			w.WriteStartObject();
			foreach (var f in Fields(o.GetType()))
			{
				w.WritePropertyName(f.Name);
				WriteValue(w, f.GetValue(o), f.FieldType, depth);
			}
			w.WriteEndObject();
		}

		static void WriteValue(Utf8JsonWriter w, object v, Type t, int depth)
		{
			if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
			else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
			else if (t.IsEnum) w.WriteNumberValue(Convert.ToInt64(v));
			else if (t == typeof(float)) w.WriteNumberValue((float)v);
			else if (t == typeof(double)) w.WriteNumberValue((double)v);
			else if (t == typeof(ulong)) w.WriteNumberValue((ulong)v);
			else if (t.IsPrimitive) w.WriteNumberValue(Convert.ToInt64(v));
			else if (t.IsArray || v is IList || (v == null && t.IsGenericType))
			{
				var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				w.WriteStartArray();
				if (v != null) foreach (var e in (IList)v) WriteValue(w, e, et, depth);
				w.WriteEndArray();
			}
			else if (depth < 10) WriteObject(w, v ?? Serializer.New(t), depth + 1);
			else w.WriteNullValue();
		}

		public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
		public static object FromJson(string json, Type type)
		{
			// This stub builds ScriptableObject types through CreateInstance and fills them, while
			// Unity's FromJson throws an ArgumentException for types derived from
			// UnityEngine.Object and only lets FromJsonOverwrite fill them.
			var obj = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : Serializer.New(type);
			FromJsonOverwrite(json, obj);
			return obj;
		}

		// Only the fields present in the JSON are changed.
		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			using var doc = JsonDocument.Parse(json);
			ReadInto(doc.RootElement, objectToOverwrite);
		}

		static void ReadInto(JsonElement e, object obj)
		{
			if (e.ValueKind != JsonValueKind.Object) return;
			foreach (var f in Fields(obj.GetType()))
				if (e.TryGetProperty(f.Name, out var p))
					f.SetValue(obj, Read(p, f.FieldType, f.GetValue(obj)));
		}

		static object Read(JsonElement p, Type t, object existing)
		{
			var k = p.ValueKind;
			if (existing == null && t.IsValueType) existing = Activator.CreateInstance(t);
			if (t == typeof(string)) return k == JsonValueKind.String ? p.GetString() : existing;
			if (t == typeof(bool)) return k == JsonValueKind.True || k == JsonValueKind.False ? p.GetBoolean() : existing;
			if (t.IsEnum || t.IsPrimitive)
			{
				if (k != JsonValueKind.Number) return existing;
				var nt = t.IsEnum ? Enum.GetUnderlyingType(t) : t;
				object n = nt == typeof(float) || nt == typeof(double) ? p.GetDouble() : p.TryGetInt64(out var l) ? l : (long)p.GetDouble();
				n = Convert.ChangeType(n, nt);
				return t.IsEnum ? Enum.ToObject(t, n) : n;
			}
			if (t.IsArray || t.IsGenericType)
			{
				if (k != JsonValueKind.Array) return existing;
				var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				var items = p.EnumerateArray().Select(x => Read(x, et, null)).ToList();
				IList r = t.IsArray ? Array.CreateInstance(et, items.Count) : (IList)Activator.CreateInstance(t);
				for (int i = 0; i < items.Count; i++) if (t.IsArray) r[i] = items[i]; else r.Add(items[i]);
				return r;
			}
			if (k != JsonValueKind.Object) return existing;
			var o = existing ?? Serializer.New(t);
			ReadInto(p, o);
			return o;
		}
	}
}

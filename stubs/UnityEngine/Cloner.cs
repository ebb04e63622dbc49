// Stand-in for Unity's Instantiate (Unity is not rebuilt): clones a whole hierarchy with every
// component and its serialized field values, as Unity does. References that point inside the
// original hierarchy are pointed at the clone; outside references (prefabs, sprites) are shared.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityStandIn
{
	static class Cloner
	{
		/// <summary>Without a parent the clone is a root at the original's world position and
		/// scale; under a parent it keeps the original's local values.</summary>
		internal static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject clone = CloneTree(source, map);
			clone.name = source.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map.ToList())
				if (pair.Key is Component)
					CopyFields(pair.Key, pair.Value, map);
			if (parent != null)
			{
				Engine.Detach(clone.transform);
				clone.transform._parent = parent;
				parent.children.Add(clone.transform);
			}
			else
			{
				clone.transform._localPosition = source.transform.position;
				clone.transform._localScale = source.transform.lossyScale;
			}
			if (clone.activeInHierarchy)
				Engine.Activate(clone);
			return (T)map[original];
		}

		static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject clone = new GameObject(source.name);
			clone.layer = source.layer;
			clone._activeSelf = source._activeSelf;
			map[source] = clone;
			foreach (Component c in source.components)
			{
				Component copy;
				if (c is Transform)
				{
					if (c is RectTransform)
						clone.AddComponent(typeof(RectTransform));
					copy = clone.transform;
				}
				else
				{
					copy = (Component)Activator.CreateInstance(c.GetType(), true);
					copy._gameObject = clone;
					clone.components.Add(copy);
				}
				map[c] = copy;
			}
			foreach (Transform child in source.transform.children)
			{
				GameObject childClone = CloneTree(child.gameObject, map);
				Engine.Detach(childClone.transform);
				childClone.transform._parent = clone.transform;
				clone.transform.children.Add(childClone.transform);
			}
			return clone;
		}

		static void CopyFields(object source, object target, Dictionary<Object, Object> map)
		{
			for (Type t = source.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (Serialized(field, t.Assembly == typeof(Object).Assembly))
						field.SetValue(target, Copy(field.GetValue(source), map));
		}

		/// <summary>Unity's rule for scripts: public or [SerializeField], not [NonSerialized],
		/// static, readonly or a delegate. The engine's own components keep all their state.</summary>
		static bool Serialized(FieldInfo field, bool engineField)
		{
			if (field.IsDefined(typeof(NonSerializedAttribute), false) || field.IsInitOnly || typeof(Delegate).IsAssignableFrom(field.FieldType))
				return false;
			return engineField || field.IsPublic || field.IsDefined(typeof(SerializeField), false);
		}

		static object Copy(object value, Dictionary<Object, Object> map)
		{
			if (value == null)
				return null;
			Object obj = value as Object;
			if (obj != null)
			{
				Object mapped;
				return map.TryGetValue(obj, out mapped) ? mapped : obj;
			}
			Type type = value.GetType();
			if (type.IsPrimitive || type.IsEnum || value is string || type.IsValueType)
				return value;
			if (type.IsArray)
			{
				Array array = (Array)value;
				Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
					copy.SetValue(Copy(array.GetValue(i), map), i);
				return copy;
			}
			if (value is IList && type.IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value)
					copy.Add(Copy(item, map));
				return copy;
			}
			if (type.IsDefined(typeof(SerializableAttribute), false))
			{
				object copy = RuntimeHelpers.GetUninitializedObject(type);
				CopyFields(value, copy, map);
				return copy;
			}
			return value;
		}
	}
}

// Stand-in for Unity: Instantiate's copy of a GameObject hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

// IsNotSerialized and TypeAttributes.Serializable read [NonSerialized] and [Serializable] as Unity does.
#pragma warning disable SYSLIB0050

namespace UnityEngine
{
    /// <summary>
    /// Copies what Unity would serialize: instance fields that are public or [SerializeField]
    /// (not [NonSerialized], static or readonly), inherited private ones too. Value types and
    /// strings are copied; references to Objects in the cloned hierarchy point at the clones;
    /// [Serializable] plain classes, arrays and List&lt;T&gt; are copied deeply. Other fields keep
    /// what the new instance's constructor gave them.
    /// </summary>
    internal static class Cloner
    {
        const int kMaxDepth = 10;
        static readonly Dictionary<Type, FieldInfo[]> sFields = new Dictionary<Type, FieldInfo[]>();

        internal static Object Clone(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                // Unity's Instantiate also copies ScriptableObjects and other Object types, while
                // this stub throws for anything but a GameObject or Component.
                throw new ArgumentException("The stand-in instantiates GameObjects and Components only.");
            }
            var map = new Dictionary<Object, Object>();
            GameObject clone;
            Engine.WakeSuspended++;
            try
            {
                clone = CloneHierarchy(source, map);
                foreach (KeyValuePair<Object, Object> pair in map)
                {
                    if (pair.Key is Component component)
                    {
                        CopyFields(component, pair.Value, map, 0);
                    }
                }
                clone.name = source.name + "(Clone)";
                Transform transform = clone.transform;
                if (parent != null)
                {
                    transform.SetParent(parent, false);
                }
                if (placed)
                {
                    transform.position = position;
                    transform.rotation = rotation;
                }
                else if (parent == null && source.transform.parent != null)
                {
                    transform.position = source.transform.position;
                    transform.rotation = source.transform.rotation;
                }
            }
            finally
            {
                Engine.WakeSuspended--;
            }
            Engine.Refresh(clone, true);
            return original is Component ? map[original] : clone;
        }

        static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            Type transformType = source.transform.GetType();
            var clone = new GameObject(source.name, transformType == typeof(Transform) ? Type.EmptyTypes : new[] { transformType });
            clone.mActiveSelf = source.mActiveSelf;
            clone.tag = source.tag;
            clone.layer = source.layer;
            clone.hideFlags = source.hideFlags;
            map[source] = clone;
            map[source.transform] = clone.transform;
            foreach (Component component in source.mComponents)
            {
                if (!(component is Transform))
                {
                    map[component] = clone.Attach(component.GetType());
                }
            }
            foreach (Transform child in source.transform)
            {
                CloneHierarchy(child.gameObject, map).transform.AttachClone(clone.transform);
            }
            return clone;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo field in SerializedFields(from.GetType()))
            {
                if (TryCopy(field.FieldType, field.GetValue(from), map, depth, out object copy))
                {
                    field.SetValue(to, copy);
                }
            }
        }

        static FieldInfo[] SerializedFields(Type type)
        {
            if (!sFields.TryGetValue(type, out FieldInfo[] fields))
            {
                var list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!field.IsInitOnly && !field.IsNotSerialized && (field.IsPublic || field.IsDefined(typeof(SerializeField), false)))
                        {
                            list.Add(field);
                        }
                    }
                }
                sFields[type] = fields = list.ToArray();
            }
            return fields;
        }

        // False when Unity would not serialize a value of this type; the field is then left alone.
        static bool TryCopy(Type type, object value, Dictionary<Object, Object> map, int depth, out object copy)
        {
            copy = value;
            if (type.IsValueType || type == typeof(string))
            {
                // A [Serializable] struct of the game's own may hold Object references to remap.
                Type valueType = value?.GetType();
                if (valueType != null && depth < kMaxDepth && IsGameType(valueType) && !valueType.IsPrimitive && !valueType.IsEnum && valueType.Namespace != "UnityEngine")
                {
                    CopyFields(value, value, map, depth + 1);
                }
                return true;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (value is Object original && map.TryGetValue(original, out Object clone))
                {
                    copy = clone;
                }
                return true;
            }
            bool isList = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
            // This stub copies nested collections such as int[][] or a List of Lists deeply. Unity
            // does not serialize them and would leave such a field with its constructor value.
            Type element = type.IsSZArray ? type.GetElementType() : isList ? type.GetGenericArguments()[0] : null;
            if (element == null && !IsSerializableClass(type))
            {
                return false;
            }
            if (value == null || depth >= kMaxDepth)
            {
                copy = null;
                return true;
            }
            if (element != null)
            {
                var items = (IList)value;
                IList result = type.IsArray ? Array.CreateInstance(element, items.Count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < items.Count; i++)
                {
                    if (!TryCopy(element, items[i], map, depth + 1, out object item))
                    {
                        return false;
                    }
                    if (type.IsArray)
                    {
                        result[i] = item;
                    }
                    else
                    {
                        result.Add(item);
                    }
                }
                copy = result;
                return true;
            }
            Type runtimeType = value.GetType();
            copy = runtimeType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(runtimeType, true)
                : RuntimeHelpers.GetUninitializedObject(runtimeType);
            CopyFields(value, copy, map, depth + 1);
            return true;
        }

        // A [Serializable] class of the game's or the stand-in's own (the runtime's types, delegates included, are not).
        static bool IsSerializableClass(Type type)
        {
            return type.IsClass && !type.IsAbstract && !typeof(Delegate).IsAssignableFrom(type) && IsGameType(type);
        }

        static bool IsGameType(Type type)
        {
            return (type.Attributes & TypeAttributes.Serializable) != 0 && !(type.Namespace ?? "").StartsWith("System");
        }
    }
}

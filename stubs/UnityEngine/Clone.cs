// Stand-in for the Unity engine: Object.Instantiate's cloning of objects and their serialized fields. Not the engine; only what the game calls.
#pragma warning disable SYSLIB0050
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
            if (srcRoot == null) return CloneAsset(original);

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component src, Component dst)>();
            GameObject root = CreateTree(srcRoot.transform, map, pairs);
            foreach (var (src, dst) in pairs) CopySerialized(src, dst, map);
            root.name = srcRoot.name + "(Clone)";

            var t = root.transform;
            if (parent != null)
            {
                var src = srcRoot.transform;
                Vector3 wp = src.position, ws = src.lossyScale;
                Quaternion wr = src.rotation;
                t.Link(parent);
                if (worldPositionStays)
                {
                    t.rotation = wr;
                    t.localScale = Transform.Div(ws, parent.lossyScale);
                    t.position = wp;
                }
            }
            if (rotation.HasValue) t.rotation = rotation.Value;
            if (position.HasValue) t.position = position.Value;
            World.Refresh(root);
            return (Object)map[original];
        }

        /// <summary>
        /// Unity copies only an asset's serialized data. This stub instead copies every
        /// non-readonly instance field declared below Object, private or not, and shares any
        /// reference-typed value with the original rather than cloning it.
        /// </summary>
        static Object CloneAsset(Object original)
        {
            if (original is Material m) return new Material(m) { name = m.name + "(Clone)" };
            var copy = (Object)New(original.GetType());
            for (var ty = original.GetType(); ty != null && ty != typeof(Object); ty = ty.BaseType)
                foreach (var f in ty.GetFields(Declared))
                    if (!f.IsInitOnly) f.SetValue(copy, f.GetValue(original));
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static GameObject CreateTree(Transform srcT, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var srcGo = srcT.gameObject;
            var go = new GameObject(srcGo.name, true, null, srcT is RectTransform);
            go.m_ActiveSelf = srcGo.m_ActiveSelf;
            map[srcGo] = go;
            var t = go.transform;
            map[srcT] = t;
            t.CopyLocalFrom(srcT);
            foreach (var c in srcGo.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                World.Attach(go, nc);
                map[c] = nc;
                pairs.Add((c, nc));
            }
            foreach (var child in srcT.m_Children.ToArray())
            {
                if (child.m_Destroyed) continue;
                var cg = CreateTree(child, map, pairs);
                cg.transform.Link(t);
            }
            return go;
        }

        static FieldInfo[] SerializedFields(Type type)
        {
            if (s_Fields.TryGetValue(type, out var fs)) return fs;
            var list = new List<FieldInfo>();
            for (var ty = type; ty != null && ty != typeof(Object) && ty != typeof(object); ty = ty.BaseType)
                foreach (var f in ty.GetFields(Declared))
                    if (IsSerialized(f)) list.Add(f);
            return s_Fields[type] = list.ToArray();
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsLiteral) return false;
            if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
            return SerializableType(f.FieldType);
        }

        internal static bool SerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsPointer || t.IsInterface || t == typeof(object)) return false;
            // Nested containers such as int[][] or List<int[]> pass this check and the next,
            // though Unity does not serialize them.
            if (t.IsArray) return t.GetArrayRank() == 1 && SerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0]);
            // Any struct counts as serializable here, while Unity serializes a custom struct only
            // when it is marked [Serializable]. So a clone gets the original's value for such a
            // field, where Unity would leave the constructor's value.
            if (t.IsValueType) return true;
            if (t.IsAbstract || typeof(IDictionary).IsAssignableFrom(t) || typeof(IEnumerable).IsAssignableFrom(t)) return false;
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            return (t.Attributes & TypeAttributes.Serializable) != 0;
        }

        static void CopySerialized(object src, object dst, Dictionary<object, object> map, int depth = 0)
        {
            foreach (var f in SerializedFields(src.GetType()))
                f.SetValue(dst, CloneValue(f.GetValue(src), map, depth));
        }

        static object CloneValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var type = v.GetType();
            if (type.IsValueType || v is string) return v;
            if (v is Array arr)
            {
                var na = Array.CreateInstance(type.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) na.SetValue(CloneValue(arr.GetValue(i), map, depth), i);
                return na;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(type);
                foreach (var e in (IList)v) nl.Add(CloneValue(e, map, depth));
                return nl;
            }
            if (depth >= 10 || !SerializableType(type)) return v;
            var inst = New(type);
            CopySerialized(v, inst, map, depth + 1);
            return inst;
        }

        internal static object New(Type type)
        {
            if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(type, true);
            return RuntimeHelpers.GetUninitializedObject(type);
        }
    }
}

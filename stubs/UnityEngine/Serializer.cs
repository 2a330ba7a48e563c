// Stand-in for Unity's serialization of scripts: which fields Unity stores, filling them as Unity
// does after AddComponent (no null string, array, list, event or [Serializable] class), and the
// deep copy that Instantiate makes, with references inside the copied hierarchy remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Serializer
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

        // The engine's own components keep all their state; a script keeps what Unity serializes.
        static bool IsEngineType(Type t) { return t.Assembly == typeof(Object).Assembly; }

        internal static FieldInfo[] Fields(Type type)
        {
            FieldInfo[] result;
            if (cache.TryGetValue(type, out result)) return result;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(Flags))
                {
                    if (f.IsStatic || f.IsInitOnly) continue;
                    if (IsEngineType(t) ? typeof(Delegate).IsAssignableFrom(f.FieldType)
                        : (f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || !IsSerializable(f.FieldType)))
                        continue;
                    list.Add(f);
                }
            }
            return cache[type] = list.ToArray();
        }

        static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            if (IsList(t)) return IsSerializable(t.GetGenericArguments()[0]);
            return IsCustom(t);
        }

        // A [Serializable] class or struct of the game or of the engine (not a system type).
        static bool IsCustom(Type t)
        {
            return t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && !t.IsAbstract
                && t.Namespace != "System" && (t.Namespace == null || !t.Namespace.StartsWith("System."));
        }

        internal static void Fill(object target) { Fill(target, 0); }

        static void Fill(object target, int depth)
        {
            foreach (var f in Fields(target.GetType()))
            {
                object v = f.GetValue(target);
                object n = FillValue(v, f.FieldType, depth);
                if (!ReferenceEquals(v, n) || f.FieldType.IsValueType) f.SetValue(target, n);
            }
        }

        static object FillValue(object v, Type t, int depth)
        {
            if (depth > 7 || typeof(Object).IsAssignableFrom(t) || t.IsPrimitive || t.IsEnum) return v;
            if (v == null)
            {
                if (t == typeof(string)) return "";
                if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
                if (IsList(t) || IsCustom(t) || typeof(UnityEventBase).IsAssignableFrom(t)) v = Activator.CreateInstance(t, true);
                else return null;
            }
            if (v is IList list && !t.IsArray && !IsList(t)) return v;
            if (v is IList items)
            {
                Type e = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                if (IsCustom(e) || e == typeof(string))
                    for (int i = 0; i < items.Count; i++) items[i] = FillValue(items[i], e, depth + 1);
                return v;
            }
            if (IsCustom(t) && !IsEngineType(t)) Fill(v, depth + 1);
            return v;
        }

        // Deep copy of one serialized value; references to objects of the copied hierarchy are
        // pointed at their copies.
        internal static object Copy(object v, Type t, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o)
            {
                Object m;
                return map.TryGetValue(o, out m) ? m : o;
            }
            // Nesting past depth 7 returns the same reference here; Unity's own serializer limit
            // is 10 levels.
            if (t.IsPrimitive || t.IsEnum || v is string || depth > 7) return v;
            if (v is Array a)
            {
                Type e = a.GetType().GetElementType();
                Array r = Array.CreateInstance(e, a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(Copy(a.GetValue(i), e, map, depth + 1), i);
                return r;
            }
            Type vt = v.GetType();
            if (IsList(vt))
            {
                var r = (IList)Activator.CreateInstance(vt);
                Type e = vt.GetGenericArguments()[0];
                foreach (var item in (IList)v) r.Add(Copy(item, e, map, depth + 1));
                return r;
            }
            // A copied event starts with no listeners at all here; Unity's Instantiate keeps the
            // persistent calls set in the Inspector and drops only those added by AddListener.
            if (v is UnityEventBase) return Activator.CreateInstance(vt, true);
            if (!IsCustom(vt)) return v;
            object copy = vt.IsValueType ? v : Activator.CreateInstance(vt, true);
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }

        internal static object CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in Fields(from.GetType()))
                f.SetValue(to, Copy(f.GetValue(from), f.FieldType, map, depth));
            return to;
        }

        // Finds a field by name, for Engine.Set and Engine.Get (the host's part builds scenes with them).
        internal static FieldInfo Find(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                var f = t.GetField(name, Flags);
                if (f != null) return f;
            }
            throw new MissingFieldException(type.Name, name);
        }
    }
}

// Stand-in for Unity's serialization (Unity is not on this machine): Instantiate's deep clone and blank filling of serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Serial
    {
        const BindingFlags Inst = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        internal static readonly Assembly Engine = typeof(Object).Assembly;
        static readonly Type[] coreBases = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(RectTransform) };

        // Fields Instantiate copies: all state of engine stand-in classes, Unity-serialized fields of script classes.
        internal static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var fs)) return fs;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && !coreBases.Contains(t) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(Inst))
                    if (t.Assembly == Engine ? !f.IsLiteral : IsSerialized(f)) list.Add(f);
            return fieldCache[type] = list.ToArray();
        }
        internal static bool IsSerialized(FieldInfo f) => !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized
            && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType, true);
        internal static bool IsSerializable(Type t, bool allowCollection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsPointer || t.IsInterface || t.IsAbstract) return false;
            if (t.IsArray) return allowCollection && t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), false);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return allowCollection && IsSerializable(t.GetGenericArguments()[0], false);
            // Any struct counts as serialized here, but Unity serializes a custom struct field
            // only when the struct is marked [Serializable].
            if (t.IsValueType) return true;
            return t.Assembly == Engine || (t.IsSerializable && !t.IsGenericType && t.Namespace?.StartsWith("System") != true);
        }

        internal static object Copy(object v, Dictionary<Object, Object> map, Dictionary<object, object> seen)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case Delegate d: return Rebind(d, map);
            }
            var t = v.GetType();
            if (t.IsValueType) return v;
            if (seen.TryGetValue(v, out var done)) return done;
            if (v is Array a)
            {
                var et = t.GetElementType();
                var na = Array.CreateInstance(et, a.Length);
                seen[v] = na;
                for (int i = 0; i < a.Length; i++) { na.SetValue(Copy(a.GetValue(i), map, seen), i); }
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                seen[v] = nl;
                foreach (var e in (IList)v) { nl.Add(Copy(e, map, seen)); }
                return nl;
            }
            if (t.Namespace?.StartsWith("System") == true) return v;
            var n = t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            seen[v] = n;
            CopyAll(v, n, t, map, seen);
            return n;
        }
        // Listeners bound to objects inside the cloned hierarchy are bound to their clones, as Unity does for persistent calls.
        static Delegate Rebind(Delegate d, Dictionary<Object, Object> map)
        {
            var parts = d.GetInvocationList();
            if (!parts.Any(p => p.Target is Object o && map.ContainsKey(o))) return d;
            return Delegate.Combine(parts.Select(p => p.Target is Object o && map.TryGetValue(o, out var m) ? Delegate.CreateDelegate(d.GetType(), m, p.Method) : p).ToArray());
        }
        static void CopyAll(object from, object to, Type type, Dictionary<Object, Object> map, Dictionary<object, object> seen)
        {
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(Inst))
                    if (!f.IsLiteral && !f.IsStatic) { f.SetValue(to, Copy(f.GetValue(from), map, seen)); }
        }
        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map, Dictionary<object, object> seen)
        {
            foreach (var f in Fields(from.GetType())) { f.SetValue(to, Copy(f.GetValue(from), map, seen)); }
        }
    }

    internal static class Cloner
    {
        internal static Object Instantiate(Object original)
        {
            if (original is null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                // Unity deep-copies an asset's serialized data on Instantiate. This shallow copy
                // leaves arrays, lists and other reference fields shared between the original and
                // the clone.
                var copy = original.ShallowCopy();
                copy.id = Object.NewId();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            var root = CloneTree(srcGo, map, pairs);
            var seen = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            foreach (var (a, b) in pairs) Serial.CopyFields(a, b, map, seen);
            root.name = srcGo.name + "(Clone)";
            var building = Life.building;
            if (!building) Life.Activate(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.name, false)
            {
                activeSelfFlag = src.activeSelfFlag, autoChildren = src.autoChildren, placeholder = src.placeholder,
                layer = src.layer, tag = src.tag,
            };
            go.tr.CopyFrom(src.tr);
            map[src] = go; map[src.tr] = go.tr;
            foreach (var c in src.comps)
            {
                if (c is Transform || c.destroyed) continue;
                var n = (Component)Activator.CreateInstance(c.GetType());
                if (c is Behaviour b) ((Behaviour)n).enabledFlag = b.enabledFlag;
                go.Attach(n);
                map[c] = n;
                pairs.Add((c, n));
            }
            foreach (var ch in src.tr.children)
            {
                var cc = CloneTree(ch.go, map, pairs);
                cc.tr.parentTr = go.tr;
                go.tr.children.Add(cc.tr);
            }
            return go;
        }
    }

    internal static class Filler
    {
        const int MaxDepth = 3;
        static readonly Dictionary<Type, Type> concrete = new Dictionary<Type, Type>();

        // A non-abstract type usable as a blank of the given type (itself, or its first concrete subclass by name).
        internal static Type Concrete(Type t)
        {
            if (concrete.TryGetValue(t, out var c)) return c;
            if (!t.IsAbstract && !t.IsInterface && !t.ContainsGenericParameters && t.GetConstructor(Type.EmptyTypes) != null) c = t;
            else if (!t.IsInterface)
                c = t.Assembly.GetTypes().Where(x => x.IsSubclassOf(t) && !x.IsAbstract && !x.ContainsGenericParameters && x.GetConstructor(Type.EmptyTypes) != null)
                    .OrderBy(x => x.Name).FirstOrDefault();
            return concrete[t] = c;
        }

        internal static GameObject BlankChild(GameObject parent, string name, bool activate = true)
        {
            var go = new GameObject(name, false) { autoChildren = true, placeholder = true };
            go.tr.parentTr = parent.tr;
            parent.tr.children.Add(go.tr);
            if (activate) Life.Activate(go);
            return go;
        }

        internal static void FillObject(GameObject go, int depth)
        {
            foreach (var c in go.comps.ToArray()) Fill(c, depth);
        }

        internal static void Fill(Component c, int depth)
        {
            var type = c.GetType();
            if (type.Assembly == Serial.Engine || depth > MaxDepth) return;
            foreach (var f in Serial.Fields(type))
            {
                var ft = f.FieldType;
                var v = f.GetValue(c);
                if (v == null || (v is Object o && o.destroyed))
                {
                    if (ft == typeof(string)) f.SetValue(c, "");
                    else if (typeof(Object).IsAssignableFrom(ft)) f.SetValue(c, Blank(ft, f.Name, c.go, depth));
                    else if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (!ft.IsValueType && Concrete(ft) == ft) f.SetValue(c, Activator.CreateInstance(ft));
                }
                else if (v is Array a && typeof(Object).IsAssignableFrom(ft.GetElementType()))
                {
                    for (int i = 0; i < a.Length; i++)
                        if (a.GetValue(i) == null) a.SetValue(Blank(ft.GetElementType(), f.Name + i, c.go, depth), i);
                }
                else if (v is IList l && ft.IsGenericType && typeof(Object).IsAssignableFrom(ft.GetGenericArguments()[0]))
                {
                    for (int i = 0; i < l.Count; i++)
                        if (l[i] == null) l[i] = Blank(ft.GetGenericArguments()[0], f.Name + i, c.go, depth);
                }
            }
        }

        static Object Blank(Type t, string name, GameObject owner, int depth)
        {
            if (typeof(GameObject) == t) return BlankChild(owner, name);
            if (typeof(Component).IsAssignableFrom(t))
            {
                var ct = Concrete(t);
                if (ct == null) return null;
                var child = BlankChild(owner, name, false);
                var comp = typeof(Transform).IsAssignableFrom(ct) ? child.tr : child.AddComponentInternal(ct, false);
                foreach (var cc in child.comps.ToArray()) Fill(cc, depth + 1);
                Life.Activate(child);
                return comp;
            }
            return Asset(t, name);
        }

        internal static Object Asset(Type t, string name)
        {
            var ct = Concrete(t);
            if (ct == null) return null;
            var a = (Object)Activator.CreateInstance(ct);
            a.name = name;
            return a;
        }
    }
}

// Stand-in for the Unity editor's scene files: what a scene holds for a script's serialized fields, and how Instantiate copies them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    static class SceneWiring
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static IEnumerable<FieldInfo> AllFields(Type type) {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Fields)) yield return f;
        }

        static bool Serialized(FieldInfo f) {
            if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        static readonly HashSet<KeyValuePair<Component, string>> empty = new HashSet<KeyValuePair<Component, string>>();

        /// <summary>Fields that the scene file leaves empty: the wiring puts nothing in them.</summary>
        internal static void LeaveEmpty(Component c, string[] fields) {
            foreach (string name in fields) {
                bool found = false;
                foreach (FieldInfo f in AllFields(c.GetType())) if (f.Name == name) found = true;
                if (!found) throw new ArgumentException(c.GetType().Name + " has no field " + name);
                empty.Add(new KeyValuePair<Component, string>(c, name));
            }
        }

        internal static void Forget() { empty.Clear(); }

        /// <summary>Gives a scene script's unset object fields what the scene file would hold.</summary>
        internal static void Wire(Component c, List<Component> scene) {
            Wire(c, scene, new Dictionary<Type, Component>());
        }

        static void Wire(Component c, List<Component> scene, Dictionary<Type, Component> path) {
            if (!(c is MonoBehaviour) || c.destroyed) return;
            Type own = c.GetType();
            if (own.Assembly == typeof(GameObject).Assembly) return;
            path = new Dictionary<Type, Component>(path);
            if (!path.ContainsKey(own)) path[own] = c;
            foreach (FieldInfo f in AllFields(own)) {
                if (!Serialized(f) || empty.Contains(new KeyValuePair<Component, string>(c, f.Name))) continue;
                Type ft = f.FieldType;
                if (!typeof(Object).IsAssignableFrom(ft)) continue;
                if (!ReferenceEquals(f.GetValue(c), null)) continue;
                if (ft == typeof(GameObject)) {
                    GameObject child = new GameObject(f.Name, true);
                    child.isAsset = c.gameObject.isAsset;
                    child.transform.SetParentQuiet(c.transform);
                    f.SetValue(c, child);
                } else if (typeof(Component).IsAssignableFrom(ft)) {
                    Component found = null;
                    foreach (Component s in scene) if (!s.destroyed && ft.IsInstanceOfType(s) && s.gameObject.isAsset == c.gameObject.isAsset) { found = s; break; }
                    if (found == null) foreach (KeyValuePair<Type, Component> p in path) if (ft.IsAssignableFrom(p.Key)) { found = p.Value; break; }
                    if (found == null && !ft.IsAbstract) {
                        GameObject child = new GameObject(f.Name, true);
                        child.isAsset = c.gameObject.isAsset;
                        child.transform.SetParentQuiet(c.transform);
                        found = ft == typeof(Transform) ? child.transform : child.AddComponent(ft);
                        f.SetValue(c, found);
                        foreach (Component added in child.components.ToArray()) Wire(added, scene, path);
                        continue;
                    }
                    f.SetValue(c, found);
                } else if (!ft.IsAbstract) {
                    Object asset = (Object)Activator.CreateInstance(ft);
                    asset.name = f.Name;
                    f.SetValue(c, asset);
                }
            }
        }


        /// <summary>Copies a script's fields into its clone, pointing references inside the copied tree at the clones.</summary>
        internal static void CopyFields(Component from, Component to, Dictionary<Object, Object> map) {
            // Unity's Instantiate clones only the fields Unity serializes, so a clone's private
            // and NonSerialized fields start from their initializers. Here every instance field
            // except readonly and const ones is copied, including Dictionary contents, which Unity
            // does not serialize.
            for (Type t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType) {
                foreach (FieldInfo f in t.GetFields(Fields)) {
                    if (f.IsInitOnly || f.IsLiteral) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
        }

        static object Remap(object v, Dictionary<Object, Object> map) {
            if (v == null) return null;
            Object o = v as Object;
            if (o != null) { Object n; return map.TryGetValue(o, out n) ? n : o; }
            Array a = v as Array;
            if (a != null) {
                Array copy = (Array)a.Clone();
                if (!a.GetType().GetElementType().IsValueType)
                    for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            Type vt = v.GetType();
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>)) {
                IList list = (IList)Activator.CreateInstance(vt);
                foreach (object item in (IList)v) list.Add(Remap(item, map));
                return list;
            }
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(Dictionary<,>)) {
                IDictionary d = (IDictionary)Activator.CreateInstance(vt);
                foreach (DictionaryEntry e in (IDictionary)v) d[e.Key] = Remap(e.Value, map);
                return d;
            }
            // Any other reference, such as an instance of a plain Serializable class, is shared
            // with the clone here. Unity's Instantiate gives the clone its own copy of such a
            // field.
            return v;
        }
    }
}

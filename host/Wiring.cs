using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Fills a built scene's serialized fields as Unity's scene files would: a field that holds one of the game's scene objects
    /// gets the scene's object of that type; any other reference field gets a blank placeholder of its type (missing art);
    /// null strings, lists and serializable classes become empty ones, as Unity's deserializer makes them.
    /// </summary>
    public static class Wiring
    {
        private static readonly Assembly GameAssembly = typeof(GameModeManager).Assembly;

        private static readonly List<KeyValuePair<object, string>> leftEmpty = new List<KeyValuePair<object, string>>();

        public static void Wire(IEnumerable<GameObject> sceneObjects)
        {
            List<Component> scene = sceneObjects.SelectMany(go => go.GetComponents<Component>()).ToList();
            foreach (Component c in scene.ToList())
                if (c.GetType().Assembly == GameAssembly) Fill(c, c.gameObject, scene, 0);
            leftEmpty.Clear();
        }

        /// <summary>A field the scene file leaves empty (state the game sets as it runs, such as the popup on screen): the next Wire passes it by.</summary>
        public static void LeaveEmpty(object target, string field) { leftEmpty.Add(new KeyValuePair<object, string>(target, field)); }

        private static bool IsPrefabField(string name)
        {
            string n = name.ToLowerInvariant();
            return n.Contains("sample") || n.Contains("prefab");
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t.Assembly == GameAssembly; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Engine.IsSerialized(f)) yield return f;
        }

        private static void Fill(object target, GameObject holder, List<Component> scene, int depth)
        {
            if (depth > 3) return;
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                object value = f.GetValue(target);
                if (value is UnityEngine.Object uo ? uo : value != null) continue;
                if (leftEmpty.Any(p => ReferenceEquals(p.Key, target) && p.Value == f.Name)) continue;
                object made = Make(f.FieldType, f.Name, holder, scene, depth);
                if (made != null) f.SetValue(target, made);
            }
        }

        private static object Make(Type type, string name, GameObject holder, List<Component> scene, int depth)
        {
            if (type == typeof(string)) return string.Empty;
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (type == typeof(AnimationCurve)) return AnimationCurve.Linear(0f, 0f, 1f, 1f);
            if (type == typeof(GameObject)) return Placeholder(name, holder).gameObject;
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (type.IsAbstract) return null;
                if (type.Assembly == GameAssembly)
                {
                    Component existing = scene.FirstOrDefault(c => type.IsInstanceOfType(c));
                    if (existing != null) return existing;
                }
                Transform t = Placeholder(name, holder);
                Component made = type == typeof(Transform) ? t : t.gameObject.AddComponent(type);
                if (type.Assembly == GameAssembly) Fill(made, made.gameObject, scene, depth + 1);
                return made;
            }
            if (typeof(UnityEngine.Object).IsAssignableFrom(type))
            {
                if (type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null) return null;
                UnityEngine.Object blank = (UnityEngine.Object)Activator.CreateInstance(type);
                blank.name = name;
                return blank;
            }
            if (type.IsClass && (type.Attributes & TypeAttributes.Serializable) != 0 && !typeof(Delegate).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
            {
                object o = Activator.CreateInstance(type);
                if (type.Assembly == GameAssembly) Fill(o, holder, scene, depth + 1);
                return o;
            }
            return null;
        }

        /// <summary>A blank object named after the field: a child of its holder, or an asset (not in the scene) for a prefab field.</summary>
        private static Transform Placeholder(string name, GameObject holder)
        {
            GameObject go = new GameObject(name);
            if (IsPrefabField(name)) Engine.MarkAsset(go);
            else go.transform.SetParent(holder.transform, false);
            return go.transform;
        }
    }
}

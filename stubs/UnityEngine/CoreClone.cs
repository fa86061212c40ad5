// Stand-in for Unity's engine (UnityEngine): what Unity's serializer does for Instantiate (clone a
// hierarchy, remap references inside it) and the plain part of scene data (serialized-field defaults).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class EngineClone
    {
        private const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Assembly engine = typeof(Object).Assembly;
        private static readonly Dictionary<Type, FieldInfo[]> copyFields = new Dictionary<Type, FieldInfo[]>();
        private static readonly Dictionary<Type, FieldInfo[]> serializedFields = new Dictionary<Type, FieldInfo[]>();

        // ---------------------------------------------------------------- Unity's serialization rule

        private static bool IsCoreBase(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                || t == typeof(Transform) || t == typeof(RectTransform);
        }

        private static bool NonSerialized(FieldInfo f)
        {
            return f.IsDefined(typeof(NonSerializedAttribute), false);
        }

        private static bool IsSerializedField(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || NonSerialized(f)) return false;
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) return false;
            return IsSerializableType(f.FieldType, true);
        }

        private static bool IsSerializableType(Type t, bool allowCollection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (allowCollection && t.IsArray && t.GetArrayRank() == 1) return IsSerializableType(t.GetElementType(), false);
            if (allowCollection && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return IsSerializableType(t.GetGenericArguments()[0], false);
            if (t.IsGenericTypeDefinition || t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.Assembly == engine && t.IsValueType) return true;
            return IsPlainSerializable(t);
        }

        // a [Serializable] type (or one derived from it) of the game or the engine stand-ins, not the framework's own
        private static bool IsPlainSerializable(Type t)
        {
            if (t.IsArray || t.IsPrimitive || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.Namespace != null && (t.Namespace == "System" || t.Namespace.StartsWith("System."))) return false;
            for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                if (bt.IsDefined(typeof(SerializableAttribute), false)) return true;
            return false;
        }

        private static FieldInfo[] SerializedFields(Type type)
        {
            return Fields(type, serializedFields, (t, f) => IsSerializedField(f));
        }

        // game types: what Unity serializes; engine types: every field not marked [NonSerialized]
        private static FieldInfo[] CopyFields(Type type)
        {
            return Fields(type, copyFields, (t, f) => t.Assembly == engine ? (!f.IsStatic && !f.IsLiteral && !NonSerialized(f)) : IsSerializedField(f));
        }

        // the fields kept by keep(declaring type, field), from the type up to the core engine bases; cached per type
        private static FieldInfo[] Fields(Type type, Dictionary<Type, FieldInfo[]> cache, Func<Type, FieldInfo, bool> keep)
        {
            FieldInfo[] result;
            if (cache.TryGetValue(type, out result)) return result;
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && !IsCoreBase(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(InstanceFields))
                    if (keep(t, f)) list.Add(f);
            result = list.ToArray();
            cache[type] = result;
            return result;
        }

        // ---------------------------------------------------------------- defaults

        internal static void FillDefaults(Component c)
        {
            if (c.m_DefaultsFilled) return;
            c.m_DefaultsFilled = true;
            foreach (FieldInfo f in SerializedFields(c.GetType()))
            {
                try
                {
                    if (f.GetValue(c) != null) continue;
                    object value = DefaultFor(f.FieldType, f.Name, c.gameObject);
                    if (value != null) f.SetValue(c, value);
                }
                catch (Exception e)
                {
                    Debug.LogWarning("Default for " + c.GetType().Name + "." + f.Name + " failed: " + e.Message);
                }
            }
        }

        private static object DefaultFor(Type t, string fieldName, GameObject owner)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
            // An unset GameObject field gets a new child object named after the field, unlike
            // Unity, where an unassigned reference field stays null.
            if (t == typeof(GameObject)) return NewChild(owner, fieldName).gameObject;
            if (typeof(Component).IsAssignableFrom(t))
            {
                // Only concrete engine component types get a fresh child carrying one, or the
                // child's own Transform for Transform fields; game components and the abstract
                // bases stay null, as every unassigned reference does in Unity.
                if (t.Assembly != engine || t.IsAbstract || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour))
                    return null;
                Transform child = NewChild(owner, fieldName);
                return typeof(Transform).IsAssignableFrom(t) ? child : child.gameObject.AddComponent(t);
            }
            // Unset Sprite, Texture2D and Material fields get a blank asset named after the field,
            // where Unity leaves them null.
            if (t == typeof(Sprite) || t == typeof(Texture2D) || t == typeof(Material))
            {
                Object asset = (Object)Activator.CreateInstance(t, true);
                asset.name = fieldName;
                return asset;
            }
            if (!t.IsValueType && IsPlainSerializable(t) && !t.IsAbstract) return NewPlain(t, 0);
            return null;
        }

        // a new [Serializable] object whose own null strings, lists, arrays and nested objects are filled
        private static object NewPlain(Type t, int depth)
        {
            object obj = NewInstance(t);
            if (depth > 7) return obj;
            for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
            {
                foreach (FieldInfo f in bt.GetFields(InstanceFields))
                {
                    if (!IsSerializedField(f) || f.GetValue(obj) != null) continue;
                    Type ft = f.FieldType;
                    if (ft == typeof(string)) f.SetValue(obj, "");
                    else if (ft.IsArray) f.SetValue(obj, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(obj, Activator.CreateInstance(ft));
                    else if (!ft.IsValueType && IsPlainSerializable(ft) && !ft.IsAbstract && ft != t) f.SetValue(obj, NewPlain(ft, depth + 1));
                }
            }
            return obj;
        }

        private static Transform NewChild(GameObject owner, string name)
        {
            GameObject child = new GameObject(name);
            child.transform.SetParentRaw(owner.transform);
            return child.transform;
        }

        private static object NewInstance(Type t)
        {
            try
            {
                return Activator.CreateInstance(t, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(t);
            }
        }

        // ---------------------------------------------------------------- Instantiate

        internal static Object Instantiate(Object original)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject sourceGo = original as GameObject;
            if (sourceGo == null && original is Component) sourceGo = ((Component)original).gameObject;
            if (sourceGo == null)
            {
                Object copy = original.ShallowCopy();
                copy.m_Destroyed = false;
                copy.name = original.name + "(Clone)";
                return copy;
            }

            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject clone = CloneTree(sourceGo, null, map);
            clone.name = sourceGo.name + "(Clone)";
            clone.transform.localPosition = sourceGo.transform.position;
            clone.transform.localRotation = sourceGo.transform.rotation;

            foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
            {
                Component src = pair.Key as Component;
                if (src == null || src is Transform) continue;
                Component dst = (Component)pair.Value;
                if (src is Behaviour) ((Behaviour)dst).EnabledRaw = ((Behaviour)src).EnabledRaw;
                foreach (FieldInfo f in CopyFields(src.GetType()))
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
            }

            if (clone.activeInHierarchy) EngineLoop.Activate(clone);
            return (Object)map[original];
        }

        private static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            GameObject dst = new GameObject(src.name);
            dst.m_ActiveSelf = src.m_ActiveSelf;
            dst.tag = src.tag;
            dst.layer = src.layer;
            if (parent != null) dst.transform.SetParentRaw(parent);
            dst.transform.CopyLocalFrom(src.transform);
            ((RectTransform)dst.transform).CopyRectFrom((RectTransform)src.transform);
            map[src] = dst;
            foreach (Component c in src.m_Components)
            {
                if (c.m_Destroyed) continue;
                if (c is Transform)
                {
                    map[c] = dst.transform;
                    continue;
                }
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                dst.Attach(copy);
                map[c] = copy;
            }
            foreach (Transform child in src.transform.m_Children)
                CloneTree(child.m_GameObject, dst.transform, map);
            return dst;
        }

        private static object CopyValue(object value, Dictionary<object, object> map, int depth)
        {
            if (value == null) return null;
            object mapped;
            if (value is Object) return map.TryGetValue(value, out mapped) ? mapped : value;
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || depth > 10) return value;
            if (t.IsArray)
            {
                Array source = (Array)value;
                if (source.Rank != 1) return value;
                Array copy = Array.CreateInstance(t.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++) copy.SetValue(CopyValue(source.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value) copy.Add(CopyValue(item, map, depth + 1));
                return copy;
            }
            if (!t.IsValueType && IsPlainSerializable(t))
            {
                // A plain object met twice within one Instantiate maps to one copy, so shared
                // references and cycles survive; Unity's serializer copies plain classes inline
                // per field, so a shared instance comes apart into separate copies.
                if (map.TryGetValue(value, out mapped)) return mapped;
                object copy = RuntimeHelpers.GetUninitializedObject(t);
                map[value] = copy;
                // Every instance field of a plain object is copied here, private and
                // [NonSerialized] ones included, while Unity's Instantiate carries over only
                // serialized fields.
                for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                    foreach (FieldInfo f in bt.GetFields(InstanceFields))
                        if (!f.IsStatic && !f.IsLiteral) f.SetValue(copy, CopyValue(f.GetValue(value), map, depth + 1));
                return copy;
            }
            return value;
        }
    }
}

// Stand-in for the engine's serializer: which fields are serialized, and Instantiate's clone, which creates each
// component new and copies its serialized fields, deep-copying lists, arrays and [Serializable] classes and pointing
// references inside the cloned tree at the clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    internal static class Serializer
    {
        static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        internal static FieldInfo[] Fields(Type type)
        {
            if (fields.TryGetValue(type, out FieldInfo[] f))
            {
                return f;
            }
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(IsSerialized));
            }
            return fields[type] = list.ToArray();
        }

        static bool IsSerialized(FieldInfo f)
        {
            // Compiler-generated fields are skipped, so auto-property backing fields marked
            // [field: SerializeField] are not serialized in this stub, unlike Unity, which
            // serializes them.
            if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute)) || f.IsDefined(typeof(CompilerGeneratedAttribute)))
            {
                return false;
            }
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField)) && !f.IsDefined(typeof(SerializeReference)))
            {
                return false;
            }
            return IsSerializable(f.FieldType) || f.IsDefined(typeof(SerializeReference));
        }

        internal static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && IsElement(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsElement(t.GetGenericArguments()[0]);
            }
            if (t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t) || t.Namespace != null && t.Namespace.StartsWith("System"))
            {
                return false;
            }
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        /// <summary>The element type of a serialized collection (an array or a List), else null.</summary>
        internal static Type ElementType(Type t) =>
            t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        /// <summary>Builds an array or a List of the given collection type from its items.</summary>
        internal static object NewCollection(Type t, IList<object> items)
        {
            Type et = ElementType(t);
            IList c = t.IsArray ? Array.CreateInstance(et, items.Count) : (IList)Activator.CreateInstance(t);
            for (int i = 0; i < items.Count; i++)
            {
                if (t.IsArray)
                {
                    c[i] = items[i];
                }
                else
                {
                    c.Add(items[i]);
                }
            }
            return c;
        }

        static bool IsElement(Type t) => !t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializable(t);

        internal static Type FindType(string name)
        {
            if (types.TryGetValue(name, out Type t))
            {
                return t;
            }
            LoadScriptAssemblies();
            t = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(x => x != null);
            if (t == null)
            {
                t = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(a =>
                {
                    try
                    {
                        return a.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        return e.Types.Where(x => x != null);
                    }
                }).FirstOrDefault(x => x.Name == name);
            }
            return types[name] = t;
        }

        static bool scriptsLoaded;

        // The engine loads every script assembly of the player; so does the stand-in, from the program's folder.
        static void LoadScriptAssemblies()
        {
            if (scriptsLoaded)
            {
                return;
            }
            scriptsLoaded = true;
            var loaded = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name));
            foreach (string dll in System.IO.Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                if (!loaded.Contains(System.IO.Path.GetFileNameWithoutExtension(dll)))
                {
                    try
                    {
                        Assembly.LoadFrom(dll);
                    }
                    catch (BadImageFormatException)
                    {
                    }
                }
            }
        }

        // Unity never leaves a serialized array, list or event null: one missing from the data reads as empty, in the
        // object and in the plain values it holds.
        internal static void FillMissingCollections(object o, int depth = 0)
        {
            foreach (FieldInfo f in Fields(o.GetType()))
            {
                Type t = f.FieldType;
                object v = f.GetValue(o);
                if (v == null && (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
                {
                    f.SetValue(o, NewCollection(t, new object[0]));
                }
                else if (v == null && typeof(Events.UnityEventBase).IsAssignableFrom(t) && !t.IsAbstract)
                {
                    f.SetValue(o, New(t));
                }
                else if (v != null && depth < 7 && !t.IsPrimitive && !t.IsEnum && !t.IsArray && t != typeof(string) && !(v is Object) && !(v is IList))
                {
                    FillMissingCollections(v, depth + 1);
                    if (t.IsValueType)
                    {
                        f.SetValue(o, v);
                    }
                }
            }
        }

        internal static object New(Type t)
        {
            if (t.IsValueType)
            {
                return Activator.CreateInstance(t);
            }
            ConstructorInfo c = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return c != null ? c.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
        }

        internal static void AfterDeserialize(object o)
        {
            if (o is ISerializationCallbackReceiver r)
            {
                try
                {
                    r.OnAfterDeserialize();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }

    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            if (!(original is GameObject) && !(original is Component))
            {
                Object copy = CloneAsset(original);
                copy.m_Name = original.name + "(Clone)";
                return copy;
            }
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(source, map, false);
            clone.m_Name = source.m_Name + "(Clone)";
            if (parent != null)
            {
                clone.m_Transform.m_Parent = parent;
                parent.m_Children.Add(clone.m_Transform);
                if (worldPositionStays)
                {
                    clone.m_Transform.position = source.m_Transform.position;
                    clone.m_Transform.rotation = source.m_Transform.rotation;
                }
            }
            else
            {
                Player.AddRoot(clone.m_Transform);
            }
            if (position.HasValue)
            {
                clone.m_Transform.position = position.Value;
                clone.m_Transform.rotation = rotation.Value;
            }
            Player.ActivateTree(clone);
            return map[original];
        }

        /// <summary>Clones a GameObject tree; the clone is not in the scene and gets no message yet.</summary>
        internal static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, bool asset)
        {
            GameObject root = CloneObjects(source, map, asset);
            foreach (KeyValuePair<Object, Object> pair in map.ToArray())
            {
                if (pair.Key is Component c)
                {
                    // OnBeforeSerialize is never called on the source components here, whereas
                    // Unity calls it when Instantiate serializes the original.
                    CopyFields(c, pair.Value, map);
                }
            }
            foreach (Object o in map.Values.ToArray())
            {
                if (o is Component)
                {
                    Serializer.AfterDeserialize(o);
                }
            }
            return root;
        }

        static GameObject CloneObjects(GameObject source, Dictionary<Object, Object> map, bool asset)
        {
            var go = new GameObject(source.m_Name, true, source.m_Transform is RectTransform)
            {
                isAsset = asset,
                m_Active = source.m_Active,
                layer = source.layer,
                tag = source.tag,
            };
            map[source] = go;
            map[source.m_Transform] = go.m_Transform;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed)
                {
                    continue;
                }
                var n = (Component)Serializer.New(c.GetType());
                n.m_GameObject = go;
                go.components.Add(n);
                map[c] = n;
            }
            foreach (Transform child in source.m_Transform.m_Children)
            {
                GameObject cc = CloneObjects(child.m_GameObject, map, asset);
                cc.m_Transform.m_Parent = go.m_Transform;
                go.m_Transform.m_Children.Add(cc.m_Transform);
            }
            return go;
        }

        internal static Object CloneAsset(Object original)
        {
            var copy = (Object)Serializer.New(original.GetType());
            var map = new Dictionary<Object, Object> { [original] = copy };
            CopyFields(original, copy, map);
            Serializer.AfterDeserialize(copy);
            if (copy is ScriptableObject)
            {
                Player.AwakenAsset(copy);
            }
            return copy;
        }

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in Serializer.Fields(from.GetType()))
            {
                f.SetValue(to, Copy(f.GetValue(from), map));
            }
        }

        internal static object Copy(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                // A null field of a [Serializable] class stays null in the clone in this stub,
                // whereas Unity's serializer gives such a field a new instance unless it is marked
                // SerializeReference.
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object m) ? m : o;
                case string _:
                    return v;
                case Array a:
                    Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++)
                    {
                        na.SetValue(Copy(a.GetValue(i), map), i);
                    }
                    return na;
                case IList l when v.GetType().IsGenericType:
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (object e in l)
                    {
                        nl.Add(Copy(e, map));
                    }
                    return nl;
            }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || !Serializer.IsSerializable(t))
            {
                return v;
            }
            // Each occurrence of an object is copied separately, so two SerializeReference fields
            // sharing one instance get two copies here, unlike Unity, which keeps them sharing one
            // instance in the clone.
            object copy = t.IsValueType ? RuntimeHelpers.GetUninitializedObject(t) : Serializer.New(t);
            if (t.IsValueType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    f.SetValue(copy, f.GetValue(v));
                }
            }
            CopyFields(v, copy, map);
            Serializer.AfterDeserialize(copy);
            return copy;
        }
    }
}

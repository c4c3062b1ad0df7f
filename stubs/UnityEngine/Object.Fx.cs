// Stand-in for UnityEngine.Object.Instantiate (the engine is not rebuilt): copies a game object with its children and components, as Unity does from serialized data: each copied component is made new (its field initializers run) and gets the original's serialized fields (public or marked SerializeField, not NonSerialized); a reference to an object inside the copied hierarchy points at its copy, serializable plain objects and lists are copied, other references are shared. Script components of the copy are started, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public partial class Object
    {
        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject root = original is Component component ? component.gameObject : (GameObject)(Object)original;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyHierarchy(root, parent, map);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component source && !(source is Transform))
                {
                    CopySerializedFields(source, pair.Value, source.GetType(), map);
                }
            }
            foreach (Object copied in map.Values)
            {
                if (copied is MonoBehaviour behaviour)
                {
                    EngineLoop.Add(behaviour);
                }
            }
            return (T)map[original];
        }

        private static GameObject CopyHierarchy(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name);
            copy.SetActive(source.activeSelf);
            map[source] = copy;
            Transform from = source.transform;
            Transform to = copy.transform;
            map[from] = to;
            to.SetParent(parent);
            to.position = from.position;
            to.rotation = from.rotation;
            to.localScale = from.localScale;
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            foreach (Component component in source.Components)
            {
                if (!(component is Transform))
                {
                    var copied = (Component)Activator.CreateInstance(component.GetType());
                    copied.name = component.name;
                    copy.AddClonedComponent(copied);
                    map[component] = copied;
                }
            }
            foreach (Transform child in from.children)
            {
                CopyHierarchy(child.gameObject, to, map);
            }
            return copy;
        }

        private static void CopySerializedFields(object source, object target, Type type, Dictionary<Object, Object> map)
        {
            for (; type != null && type != typeof(Object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = (field.IsPublic || field.IsDefined(typeof(SerializeField), false)) && !field.IsNotSerialized && !field.IsInitOnly;
                    if (serialized)
                    {
                        field.SetValue(target, CopyValue(field.GetValue(source), map));
                    }
                }
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object unityObject:
                    return map.TryGetValue(unityObject, out Object copied) ? copied : unityObject;
                case string _:
                    return value;
                case Array array:
                {
                    var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        copy.SetValue(CopyValue(array.GetValue(i), map), i);
                    }
                    return copy;
                }
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                {
                    var copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list)
                    {
                        copy.Add(CopyValue(item, map));
                    }
                    return copy;
                }
            }
            Type type = value.GetType();
            if (type.IsValueType || !type.IsSerializable || type.GetConstructor(Type.EmptyTypes) == null)
            {
                return value;
            }
            object plainCopy = Activator.CreateInstance(type);
            CopySerializedFields(value, plainCopy, type, map);
            return plainCopy;
        }
    }
}

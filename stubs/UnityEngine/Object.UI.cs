// Stand-in for UnityEngine.Object.Instantiate (the engine is not rebuilt): copies a game object with its children and components as Unity copies a prefab. Serialized fields are copied (a script's public or SerializeField ones, not NonSerialized; all of an engine component's); those that name an object inside the copied hierarchy name its copy, others (assets) stay shared; lists and serializable classes are copied the same way, and structs whole with the objects they name mapped; other fields keep their initial values. The copies' Awake runs once all are in place.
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
            // An original that is neither a game object nor a component, such as a
            // ScriptableObject or a material, fails this cast with an InvalidCastException in this
            // stub, unlike Unity, which clones any Object.
            GameObject root = original as GameObject ?? ((Component)(Object)original).gameObject;
            var copies = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pending = new List<(GameObject copy, Component original, Component component)>();
            GameObject rootCopy = CopyHierarchy(root, copies, pending);
            rootCopy.transform.SetParent(parent);
            foreach ((GameObject _, Component from, Component to) in pending)
            {
                CopySerializedFields(from, to, from.GetType(), typeof(Component), copies);
            }
            var behaviours = new List<MonoBehaviour>();
            foreach ((GameObject copy, Component _, Component component) in pending)
            {
                copy.AddCopiedComponent(component);
                if (component is MonoBehaviour behaviour)
                    behaviours.Add(behaviour);
            }
            EngineLoop.AddCopies(behaviours);
            return (T)copies[original];
        }

        private static GameObject CopyHierarchy(GameObject original, Dictionary<object, object> copies, List<(GameObject, Component, Component)> pending)
        {
            // Every copy, the root included, keeps the original's name here; Unity appends
            // "(Clone)" to the name of the root object it instantiates.
            var copy = new GameObject(original.name);
            copy.SetActive(original.activeSelf);
            copies[original] = copy;
            copies[original.transform] = copy.transform;
            copy.transform.position = original.transform.position;
            copy.transform.rotation = original.transform.rotation;
            copy.transform.localScale = original.transform.localScale;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            foreach (Component component in original.GetAllComponents())
            {
                if (component == original.transform)
                    continue;
                var componentCopy = (Component)Activator.CreateInstance(component.GetType(), true);
                componentCopy.name = component.name;
                copies[component] = componentCopy;
                pending.Add((copy, component, componentCopy));
            }
            for (int i = 0; i < original.transform.childCount; i++)
            {
                CopyHierarchy(original.transform.GetChild(i).gameObject, copies, pending).transform.SetParent(copy.transform);
            }
            return copy;
        }

        private static void CopySerializedFields(object from, object to, Type type, Type stopAt, Dictionary<object, object> copies)
        {
            for (Type t = type; t != null && t != stopAt && t != typeof(object) && t != typeof(Transform); t = t.BaseType)
            {
                bool isEngineType = t.Namespace != null && (t.Namespace.StartsWith("UnityEngine") || t.Namespace.StartsWith("TMPro"));
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = (isEngineType || field.IsPublic || field.IsDefined(typeof(SerializeField))) && (field.Attributes & FieldAttributes.NotSerialized) == 0 && !typeof(Delegate).IsAssignableFrom(field.FieldType);
                    if (serialized)
                    {
                        field.SetValue(to, CopyValue(field.GetValue(from), copies));
                    }
                }
            }
        }

        private static object CopyValue(object value, Dictionary<object, object> copies)
        {
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum)
                return value;
            if (value.GetType().IsValueType)
            {
                // A boxed struct read from a field or an element is already a copy: the objects
                // it names are pointed at their copies in place.
                foreach (FieldInfo field in value.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (typeof(Object).IsAssignableFrom(field.FieldType))
                        field.SetValue(value, CopyValue(field.GetValue(value), copies));
                }
                return value;
            }
            if (value is Object)
                return copies.TryGetValue(value, out object copy) ? copy : value;
            if (value is Array array)
            {
                Array arrayCopy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    arrayCopy.SetValue(CopyValue(array.GetValue(i), copies), i);
                return arrayCopy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var listCopy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                    listCopy.Add(CopyValue(item, copies));
                return listCopy;
            }
            if ((value.GetType().Attributes & TypeAttributes.Serializable) != 0 && !(value is Delegate))
            {
                object instance = Activator.CreateInstance(value.GetType(), true);
                CopySerializedFields(value, instance, value.GetType(), typeof(object), copies);
                return instance;
            }
            return value;
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using LansaLix.Ares;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace LansaLix.SharedDataLoader
{
    /// <summary>
    /// The authored data, loaded from a folder of JSON files, one object a file:
    /// <c>{ "type": "LansaLix.Ares.UnitData", "name": "Grunt", "fields": { ... } }</c>.
    /// The file name, without ".json", is the object's guid. The fields are the serialized fields
    /// of the type, under their names (or a FormerlySerializedAs name); a field the file leaves
    /// out keeps its initial value. A field that holds another data object holds its guid, and a
    /// fixed-point number is written as a decimal number. Once all are loaded, each object that
    /// asks to be told is, as Unity does.
    /// A <c>UnityEngine.GameObject</c> object is a prefab: its "active" flag, its "components"
    /// (each a type and its fields) and its "children" (each a name, an active flag, components
    /// and children). A prefab's field that holds a game object or component may name one inside
    /// the prefab by its path of child names ("." for the root), or another prefab by its guid. A
    /// prefab's components are not started; its instances are. The loaded objects are the engine's
    /// shipped content: each is in the Addressables catalog under its guid, and those under a
    /// "Resources" folder are what Resources.Load finds by their path inside it.
    /// </summary>
    public sealed class AssetLibrary
    {
        private readonly Dictionary<string, global::UnityEngine.Object> dataByGuid = new Dictionary<string, global::UnityEngine.Object>();
        private GlobalGameData globalGameData;
        private GameObject prefabRoot;

        public AssetLibrary(string dataFolder)
        {
            var files = Directory.GetFiles(dataFolder, "*.json", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal).ToList();
            var fieldsByGuid = new Dictionary<string, JObject>();
            var prefabComponents = new List<(Component component, JObject fields, GameObject root)>();
            foreach (string file in files)
            {
                string guid = Path.GetFileNameWithoutExtension(file);
                JObject json = JObject.Parse(File.ReadAllText(file));
                Type type = FindType((string)json["type"]);
                var data = type == typeof(GameObject)
                    ? BuildPrefabObject(json, null, null, prefabComponents)
                    : (global::UnityEngine.Object)Activator.CreateInstance(type, true);
                data.name = (string)json["name"] ?? guid;
                if (data is BaseData baseData)
                    baseData.Guid = guid;
                dataByGuid.Add(guid, data);
                fieldsByGuid.Add(guid, (JObject)json["fields"] ?? new JObject());
            }

            var serializer = JsonSerializer.Create(new JsonSerializerSettings
            {
                ContractResolver = new SerializedFieldsResolver(),
                ObjectCreationHandling = ObjectCreationHandling.Replace,
                Converters = { new DataReferenceConverter(this), new FixConverter() },
            });
            foreach (var pair in fieldsByGuid)
            {
                using var reader = pair.Value.CreateReader();
                serializer.Populate(reader, dataByGuid[pair.Key]);
            }
            foreach (var (component, fields, root) in prefabComponents)
            {
                prefabRoot = root;
                using var reader = fields.CreateReader();
                serializer.Populate(reader, component);
            }
            prefabRoot = null;
            foreach (var loaded in dataByGuid.Values.OfType<global::UnityEngine.ISerializationCallbackReceiver>())
                loaded.OnAfterDeserialize();

            string resourcesFolder = Path.Combine(dataFolder, "Resources");
            foreach (string file in files)
            {
                string guid = Path.GetFileNameWithoutExtension(file);
                Addressables.AddToCatalog(guid, dataByGuid[guid]);
                if (file.StartsWith(resourcesFolder + Path.DirectorySeparatorChar, StringComparison.Ordinal))
                    Resources.Add(Path.ChangeExtension(Path.GetRelativePath(resourcesFolder, file), null).Replace(Path.DirectorySeparatorChar, '/'), dataByGuid[guid]);
            }
        }

        private static Type FindType(string typeName) => typeof(AssetLibrary).Assembly.GetType(typeName, true);

        /// <summary>
        /// A prefab's object with its children; its components are held for their fields, which
        /// are read once every object is in place.
        /// </summary>
        private static GameObject BuildPrefabObject(JObject json, Transform parent, GameObject root, List<(Component, JObject, GameObject)> prefabComponents)
        {
            var gameObject = new GameObject((string)json["name"] ?? string.Empty);
            gameObject.transform.SetParent(parent);
            gameObject.SetActive((bool?)json["active"] ?? true);
            root ??= gameObject;
            foreach (JObject componentJson in json["components"] ?? new JArray())
            {
                var component = (Component)Activator.CreateInstance(FindType((string)componentJson["type"]), true);
                gameObject.AddCopiedComponent(component);
                prefabComponents.Add((component, (JObject)componentJson["fields"] ?? new JObject(), root));
            }
            foreach (JObject child in json["children"] ?? new JArray())
                BuildPrefabObject(child, gameObject.transform, root, prefabComponents);
            return gameObject;
        }

        public bool TryGetData<T>(string guid, out T data, bool expectToFind = true) where T : class
        {
            if (guid != null && dataByGuid.TryGetValue(guid, out var found) && found is T typed)
            {
                data = typed;
                return true;
            }

            if (expectToFind)
                Log.Error(LogGroups.GameData, $"No {typeof(T).Name} with guid '{guid}' in the asset library");
            data = null;
            return false;
        }

        public IReadOnlyList<T> GetDataList<T>() where T : class
        {
            return dataByGuid.Values.OfType<T>().ToList();
        }

        public GlobalGameData GetOrLoadGlobalGameData()
        {
            return globalGameData ??= dataByGuid.Values.OfType<GlobalGameData>().FirstOrDefault();
        }

        /// <summary>
        /// Reads the fields Unity would serialize: public fields and fields marked SerializeField,
        /// each also under its FormerlySerializedAs names. Properties are left alone.
        /// </summary>
        private sealed class SerializedFieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var members = new List<MemberInfo>();
                for (Type type = objectType; type != null && type != typeof(object); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        bool serialized = (field.IsPublic && !field.IsNotSerialized) || HasAttribute(field, "SerializeField");
                        if (serialized && !field.IsInitOnly)
                            members.Add(field);
                    }
                }
                return members;
            }

            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                var properties = new List<JsonProperty>();
                var fieldsByFormerName = new Dictionary<string, List<FieldInfo>>();
                foreach (FieldInfo field in GetSerializableMembers(type))
                {
                    JsonProperty property = CreateProperty(field, memberSerialization);
                    property.Readable = true;
                    property.Writable = true;
                    properties.Add(property);
                    foreach (Attribute formerName in field.GetCustomAttributes().Where(a => a.GetType().Name.StartsWith("FormerlySerializedAs")))
                    {
                        string name = (string)formerName.GetType().GetProperty("oldName").GetValue(formerName);
                        if (!fieldsByFormerName.TryGetValue(name, out var fields))
                            fieldsByFormerName.Add(name, fields = new List<FieldInfo>());
                        fields.Add(field);
                    }
                }

                // A former name sets every field that once had it.
                foreach (var pair in fieldsByFormerName.Where(p => properties.All(property => property.PropertyName != p.Key)))
                {
                    JsonProperty alias = CreateProperty(pair.Value[0], memberSerialization);
                    alias.PropertyName = pair.Key;
                    alias.Readable = false;
                    alias.Writable = true;
                    alias.ValueProvider = new FieldsValueProvider(pair.Value);
                    properties.Add(alias);
                }
                return properties;
            }

            private static bool HasAttribute(FieldInfo field, string name)
            {
                return field.GetCustomAttributes().Any(a => a.GetType().Name == name);
            }
        }

        private sealed class FieldsValueProvider : IValueProvider
        {
            private readonly List<FieldInfo> fields;

            public FieldsValueProvider(List<FieldInfo> setFields)
            {
                fields = setFields;
            }

            public void SetValue(object target, object value)
            {
                foreach (FieldInfo field in fields)
                    field.SetValue(target, value);
            }

            public object GetValue(object target) => fields[0].GetValue(target);
        }

        private sealed class FixConverter : JsonConverter<FixedPointy.Fix>
        {
            public override FixedPointy.Fix ReadJson(JsonReader reader, Type objectType, FixedPointy.Fix existingValue, bool hasExistingValue, JsonSerializer serializer)
            {
                double value = Convert.ToDouble(reader.Value, System.Globalization.CultureInfo.InvariantCulture);
                return new FixedPointy.Fix((int)Math.Round(value * (1 << FixedPointy.Fix.FRACTIONAL_BITS)));
            }

            public override void WriteJson(JsonWriter writer, FixedPointy.Fix value, JsonSerializer serializer)
            {
                writer.WriteValue((double)value);
            }
        }

        /// <summary>
        /// A field that holds a data object is written as the object's guid.
        /// </summary>
        private sealed class DataReferenceConverter : JsonConverter
        {
            private readonly AssetLibrary library;

            public DataReferenceConverter(AssetLibrary setLibrary)
            {
                library = setLibrary;
            }

            public override bool CanConvert(Type objectType) => typeof(global::UnityEngine.Object).IsAssignableFrom(objectType);

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                string guid = reader.Value as string;
                if (string.IsNullOrEmpty(guid))
                    return null;
                if (library.prefabRoot != null && FindInPrefab(library.prefabRoot, guid) is GameObject inPrefab)
                    return objectType == typeof(GameObject) ? inPrefab : inPrefab.GetComponent(objectType);
                if (library.dataByGuid.TryGetValue(guid, out var data) && objectType.IsInstanceOfType(data))
                    return data;
                if (data is GameObject prefab && typeof(Component).IsAssignableFrom(objectType))
                    return prefab.GetComponent(objectType);
                Log.Error(LogGroups.GameData, $"Reference to a missing {objectType.Name} '{guid}'");
                return null;
            }

            private static GameObject FindInPrefab(GameObject root, string path)
            {
                if (path == ".")
                    return root;
                Transform current = root.transform;
                foreach (string childName in path.Split('/'))
                {
                    current = Enumerable.Range(0, current.childCount).Select(current.GetChild).FirstOrDefault(child => child.gameObject.name == childName);
                    if (current == null)
                        return null;
                }
                return current.gameObject;
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                writer.WriteValue((value as BaseData)?.Guid);
            }
        }
    }
}

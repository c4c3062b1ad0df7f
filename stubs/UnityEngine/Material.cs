// Stand-in for UnityEngine.Material (the engine is not rebuilt): the shader properties a material holds, by id; a property exists once it has a value, and a copied material starts with the original's values.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Material : Object
    {
        private readonly Dictionary<int, object> properties = new Dictionary<int, object>();

        /// <summary>
        /// Takes no shader, unlike Unity's Material constructors, which need a shader or a material
        /// to copy.
        /// </summary>
        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            properties = new Dictionary<int, object>(source.properties);
        }

        /// <summary>
        /// True only once a value is set here; Unity answers from the shader's properties.
        /// </summary>
        public bool HasProperty(int nameID) => properties.ContainsKey(nameID);
        public bool HasProperty(string name) => HasProperty(Shader.PropertyToID(name));
        public bool HasFloat(int nameID) => properties.TryGetValue(nameID, out object value) && value is float;
        public bool HasFloat(string name) => HasFloat(Shader.PropertyToID(name));
        public bool HasColor(int nameID) => properties.TryGetValue(nameID, out object value) && value is Color;
        public bool HasColor(string name) => HasColor(Shader.PropertyToID(name));

        public void SetFloat(int nameID, float value) => properties[nameID] = value;
        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public float GetFloat(int nameID) => properties.TryGetValue(nameID, out object value) && value is float f ? f : 0f;
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));

        public void SetColor(int nameID, Color value) => properties[nameID] = value;
        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public Color GetColor(int nameID) => properties.TryGetValue(nameID, out object value) && value is Color c ? c : default;
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));

        public void SetVector(int nameID, Vector3 value) => properties[nameID] = value;
    }
}

// Stand-in for Unity's Input System actions (the Input System package is not rebuilt): an asset of action maps read from its JSON, maps of named actions that can be enabled, and actions whose callbacks the devices would raise; no device is read here, so no action fires.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public partial interface IInputActionCollection : IEnumerable<InputAction>
    {
        InputBinding? bindingMask { get; set; }
        ReadOnlyArray<InputDevice>? devices { get; set; }
        ReadOnlyArray<InputControlScheme> controlSchemes { get; }

        bool Contains(InputAction action);

        void Enable();

        void Disable();
    }

    public partial interface IInputActionCollection2 : IInputActionCollection
    {
        IEnumerable<InputBinding> bindings { get; }

        InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false);

        int FindBinding(InputBinding bindingMask, out InputAction action);
    }

    public partial struct InputBinding
    {
    }

    public partial class InputDevice
    {
    }

    public partial struct InputControlScheme
    {
    }

    public sealed partial class InputAction
    {
        public partial struct CallbackContext
        {
        }

        internal InputAction(string name)
        {
            this.name = name;
        }

        public string name { get; }

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;
    }

    public sealed partial class InputActionMap
    {
        internal readonly List<InputAction> actions = new List<InputAction>();

        internal InputActionMap(string name)
        {
            this.name = name;
        }

        public string name { get; }
        public bool enabled { get; private set; }

        public void Enable() => enabled = true;

        public void Disable() => enabled = false;

        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            InputAction action = actions.FirstOrDefault(a => string.Equals(a.name, actionNameOrId, StringComparison.OrdinalIgnoreCase));
            if (action == null && throwIfNotFound)
            {
                throw new ArgumentException($"No action '{actionNameOrId}' in map '{name}'");
            }
            return action;
        }
    }

    public sealed partial class InputActionAsset : ScriptableObject, IEnumerable<InputAction>
    {
        private readonly List<InputActionMap> actionMaps = new List<InputActionMap>();

        public InputBinding? bindingMask { get; set; }
        public ReadOnlyArray<InputDevice>? devices { get; set; }
        /// <summary>
        /// No control scheme is ever read, so this is always empty; the Input System reads the
        /// schemes from the asset's JSON.
        /// </summary>
        public ReadOnlyArray<InputControlScheme> controlSchemes => new ReadOnlyArray<InputControlScheme>(new InputControlScheme[0]);

        /// <summary>
        /// No binding is read, so an asset has none.
        /// </summary>
        public IEnumerable<InputBinding> bindings => Enumerable.Empty<InputBinding>();

        /// <summary>
        /// Only the names of the asset, its maps and their actions are read. The Input System also
        /// reads each action's id, type and bindings and the asset's control schemes from the same
        /// JSON.
        /// </summary>
        public static InputActionAsset FromJson(string json)
        {
            var asset = new InputActionAsset { name = (string)JObject.Parse(json)["name"] };
            foreach (JToken mapJson in JObject.Parse(json)["maps"] ?? new JArray())
            {
                var map = new InputActionMap((string)mapJson["name"]);
                foreach (JToken actionJson in mapJson["actions"] ?? new JArray())
                {
                    map.actions.Add(new InputAction((string)actionJson["name"]));
                }
                asset.actionMaps.Add(map);
            }
            return asset;
        }

        /// <summary>
        /// Only names are compared, ignoring case. The Input System also matches a map by its id.
        /// </summary>
        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false)
        {
            InputActionMap map = actionMaps.FirstOrDefault(m => string.Equals(m.name, nameOrId, StringComparison.OrdinalIgnoreCase));
            if (map == null && throwIfNotFound)
            {
                throw new ArgumentException($"No action map '{nameOrId}' in asset '{name}'");
            }
            return map;
        }

        /// <summary>
        /// "map/action" names an action in a map; a bare name is looked for in every map.
        /// </summary>
        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            int slash = actionNameOrId.IndexOf('/');
            InputAction action = slash >= 0
                ? FindActionMap(actionNameOrId.Substring(0, slash))?.FindAction(actionNameOrId.Substring(slash + 1))
                : actionMaps.Select(map => map.FindAction(actionNameOrId)).FirstOrDefault(a => a != null);
            if (action == null && throwIfNotFound)
            {
                throw new ArgumentException($"No action '{actionNameOrId}' in asset '{name}'");
            }
            return action;
        }

        /// <summary>
        /// Always reports no match: -1 and a null action. The Input System searches the asset's
        /// bindings for one that matches the mask.
        /// </summary>
        public int FindBinding(InputBinding mask, out InputAction action)
        {
            action = null;
            return -1;
        }

        public bool Contains(InputAction action) => actionMaps.Any(map => map.actions.Contains(action));

        public void Enable() => actionMaps.ForEach(map => map.Enable());

        public void Disable() => actionMaps.ForEach(map => map.Disable());

        public IEnumerator<InputAction> GetEnumerator() => actionMaps.SelectMany(map => map.actions).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace UnityEngine.InputSystem.Utilities
{
    /// <summary>
    /// A read-only view of an array.
    /// </summary>
    public partial struct ReadOnlyArray<TValue>
    {
        private readonly TValue[] array;

        public ReadOnlyArray(TValue[] array)
        {
            this.array = array;
        }
    }
}

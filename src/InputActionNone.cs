/*
 * Wraps an Input System asset built from embedded JSON that holds one map, "all", with a single
 * button action, "none", that has no bindings, so the action exists but no control drives it. A
 * static shared instance exposes that action through InputActionNone.None. The collection-level
 * members forward to the asset, while the AllActions struct gives typed access to the map. The
 * list of callback receivers is kept on the wrapper, and each receiver's OnNone is subscribed to
 * the started, performed and canceled events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Utilities;

public class InputActionNone : IInputActionCollection2, IInputActionCollection, IEnumerable<InputAction>, IEnumerable, IDisposable
{
    /// <summary>
    /// Reaches the action through the shared instance, whose asset is built by the static field
    /// initializer when the type is first used.
    /// </summary>
    public static InputAction None => _inst.all.none;

    private static InputActionNone _inst = new InputActionNone();
    private readonly InputActionMap m_all;
    /// <summary>
    /// The receivers live on the wrapper because AllActions is a struct created anew on each access
    /// to all, so state kept in its own fields would not persist.
    /// </summary>
    private List<InputActionNone.IAllActions> m_AllActionsCallbackInterfaces = new List<InputActionNone.IAllActions>();
    private readonly InputAction m_all_none;
    public InputActionAsset asset { get; }

    public InputActionNone()
    {
        this.asset = InputActionAsset.FromJson("{\r\n    \"name\": \"InputActionNone\",\r\n    \"maps\": [\r\n        {\r\n            \"name\": \"all\",\r\n            \"id\": \"aee3af69-3eb9-4e57-a9fc-33fcf3bf469d\",\r\n            \"actions\": [\r\n                {\r\n                    \"name\": \"none\",\r\n                    \"type\": \"Button\",\r\n                    \"id\": \"14cf46db-1f43-4881-a632-6411fb1a8ca1\",\r\n                    \"expectedControlType\": \"Button\",\r\n                    \"processors\": \"\",\r\n                    \"interactions\": \"\",\r\n                    \"initialStateCheck\": false\r\n                }\r\n            ],\r\n            \"bindings\": []\r\n        }\r\n    ],\r\n    \"controlSchemes\": []\r\n}");
        // Both lookups pass true for throwIfNotFound, so a name that does not match the JSON above
        // throws during construction.
        this.m_all = this.asset.FindActionMap("all", true);
        this.m_all_none = this.m_all.FindAction("none", true);
    }

    /// <summary>
    /// Destroys the Unity asset object that owns the cached map and action.
    /// </summary>
    public void Dispose() => UnityEngine.Object.Destroy((UnityEngine.Object)this.asset);

    public InputBinding? bindingMask
    {
        get => this.asset.bindingMask;
        set => this.asset.bindingMask = value;
    }

    public ReadOnlyArray<InputDevice>? devices
    {
        get => this.asset.devices;
        set => this.asset.devices = value;
    }

    public ReadOnlyArray<InputControlScheme> controlSchemes => this.asset.controlSchemes;

    public bool Contains(InputAction action) => this.asset.Contains(action);

    public IEnumerator<InputAction> GetEnumerator() => this.asset.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();

    public void Enable() => this.asset.Enable();

    public void Disable() => this.asset.Disable();

    public IEnumerable<InputBinding> bindings => this.asset.bindings;

    public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false) => this.asset.FindAction(actionNameOrId, throwIfNotFound);

    public int FindBinding(InputBinding bindingMask, out InputAction action) => this.asset.FindBinding(bindingMask, out action);

    /// <summary>
    /// Returns a new struct on every call; it only holds a reference back to this wrapper, so all
    /// copies share the same map and receiver list.
    /// </summary>
    public InputActionNone.AllActions all => new InputActionNone.AllActions(this);

    public struct AllActions
    {
        private InputActionNone m_Wrapper;

        public AllActions(InputActionNone wrapper) => this.m_Wrapper = wrapper;

        public InputAction none => this.m_Wrapper.m_all_none;

        public InputActionMap Get() => this.m_Wrapper.m_all;

        public void Enable() => this.Get().Enable();

        public void Disable() => this.Get().Disable();

        public bool enabled => this.Get().enabled;

        /// <summary>
        /// Lets the struct be passed wherever an InputActionMap is expected.
        /// </summary>
        public static implicit operator InputActionMap(InputActionNone.AllActions set) => set.Get();

        public void AddCallbacks(InputActionNone.IAllActions instance)
        {
            // Null and duplicate receivers are ignored, so each receiver is subscribed to each
            // event at most once.
            if (instance == null || this.m_Wrapper.m_AllActionsCallbackInterfaces.Contains(instance))
                return;
            this.m_Wrapper.m_AllActionsCallbackInterfaces.Add(instance);
            this.none.started += new Action<InputAction.CallbackContext>(instance.OnNone);
            this.none.performed += new Action<InputAction.CallbackContext>(instance.OnNone);
            this.none.canceled += new Action<InputAction.CallbackContext>(instance.OnNone);
        }

        /// <summary>
        /// Delegate removal matches on target and method, so these freshly created delegates remove
        /// the ones added in AddCallbacks.
        /// </summary>
        private void UnregisterCallbacks(InputActionNone.IAllActions instance)
        {
            this.none.started -= new Action<InputAction.CallbackContext>(instance.OnNone);
            this.none.performed -= new Action<InputAction.CallbackContext>(instance.OnNone);
            this.none.canceled -= new Action<InputAction.CallbackContext>(instance.OnNone);
        }

        public void RemoveCallbacks(InputActionNone.IAllActions instance)
        {
            // Only receivers found in the list are unsubscribed; an unknown instance leaves
            // everything unchanged.
            if (!this.m_Wrapper.m_AllActionsCallbackInterfaces.Remove(instance))
                return;
            this.UnregisterCallbacks(instance);
        }

        /// <summary>
        /// Replaces every receiver with one: each registered receiver is unsubscribed, the list is
        /// cleared, then the new one is added, and passing null leaves no receivers.
        /// </summary>
        public void SetCallbacks(InputActionNone.IAllActions instance)
        {
            foreach (InputActionNone.IAllActions callbackInterface in this.m_Wrapper.m_AllActionsCallbackInterfaces)
                this.UnregisterCallbacks(callbackInterface);
            this.m_Wrapper.m_AllActionsCallbackInterfaces.Clear();
            this.AddCallbacks(instance);
        }
    }

    /// <summary>
    /// OnNone receives all three phases, so an implementation reads context.phase to tell started,
    /// performed and canceled apart.
    /// </summary>
    public interface IAllActions
    {
        void OnNone(InputAction.CallbackContext context);
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LansaLix.EcsEventSystem;
using UnityEngine;

namespace LansaLix
{
    /// <summary>
    /// The screens: opened, closed and destroyed through the screen events. Opening a screen
    /// creates the screen class named for it (ScreenNameAttribute), initializes it with the open
    /// parameters and loads its visual from the resource it names. Each frame every screen is
    /// updated; the player's inputs go to the open screens, the newest first.
    /// </summary>
    public sealed class ScreenSystem : EcsSystem<ScreenSystem.Components>
    {
        public sealed class Components : EcsComponents
        {
            public ClientApplicationState appState;
            public State screens;
            public EventSystemState events;

            public override void Init(ClientApplicationState setAppState, GameState gameState)
            {
                appState = setAppState;
                screens = appState.Screens;
                events = appState.EventSystemState;
            }
        }

        public sealed class State
        {
            internal readonly List<BaseScreen> screens = new List<BaseScreen>();

            public BaseScreen FindScreen(ScreenName screenName)
            {
                return screens.FirstOrDefault(screen => screen.GetScreenName() == screenName);
            }

            /// <summary>
            /// The screen, when it is open and its visual is shown.
            /// </summary>
            public bool IsScreenOpenAndVisible(ScreenName screenName, out BaseScreen screen)
            {
                screen = FindScreen(screenName);
                return screen != null && screen.IsOpen() && screen.GetVisual() != null && screen.GetVisual().IsVisible();
            }

            /// <summary>
            /// Hands an input to the open screens, the newest first, until one uses it.
            /// </summary>
            public bool ApplyScreenInput(InputSignal inputSignal)
            {
                for (int i = screens.Count - 1; i >= 0; i--)
                {
                    if (screens[i].ApplyScreenInput(inputSignal))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        private static readonly Dictionary<ScreenName, Type> screenTypes = typeof(ScreenSystem).Assembly.GetTypes()
            .Where(type => type.GetCustomAttribute<ScreenNameAttribute>() != null)
            .ToDictionary(type => type.GetCustomAttribute<ScreenNameAttribute>().ScreenName);

        private readonly EventHandlers<Components> eventHandlers = new EventHandlers<Components>(SystemId.ScreenSystem);
        private GameState currentGameState;

        public override void Initialize(Components comps)
        {
            eventHandlers.Subscribe<EventScreenOpen>(comps.events, HandleEventScreenOpen);
            eventHandlers.Subscribe<EventScreenClose>(comps.events, HandleEventScreenClose);
            eventHandlers.Subscribe<EventScreensClose>(comps.events, HandleEventScreensClose);
            eventHandlers.Subscribe<EventScreenDestroy>(comps.events, HandleEventScreenDestroy);
        }

        public override void Deinitialize(Components comps)
        {
            eventHandlers.UnsubscribeAll(comps.events);
            foreach (BaseScreen screen in comps.screens.screens.ToArray())
            {
                DestroyScreen(screen, comps);
            }
        }

        public override void Update(Components comps, GameState gameState)
        {
            currentGameState = gameState;
            eventHandlers.HandleEvents(comps.events, comps);
            foreach (BaseScreen screen in comps.screens.screens.ToArray())
            {
                screen.Update();
            }
        }

        /// <summary>
        /// A screen already there stays as it is. A screen with no class of its own, or whose
        /// visual's resource is not there, is logged and left out.
        /// </summary>
        private void HandleEventScreenOpen(EventScreenOpen ev, bool wasQueued, Components comps)
        {
            if (comps.screens.FindScreen(ev.ScreenName) != null)
            {
                return;
            }
            if (!screenTypes.TryGetValue(ev.ScreenName, out Type screenType))
            {
                Log.Info(LogGroups.UI, $"No screen class for {ev.ScreenName}");
                return;
            }
            var screen = (BaseScreen)Activator.CreateInstance(screenType);
            comps.screens.screens.Add(screen);
            screen.Initialize(comps.appState, currentGameState, ev.OpenParams as IScreenOpenParams);

            var prefab = Resources.Load<GameObject>(screen.GetVisualResourceName());
            if (prefab == null || prefab.GetComponentInChildren<BaseScreenVisual>(true) == null)
            {
                Log.Info(LogGroups.UI, $"No visual {screen.GetVisualResourceName()} for the screen {ev.ScreenName}");
                return;
            }
            GameObject instance = UnityEngine.Object.Instantiate(prefab);
            screen.RegisterVisual(instance.GetComponentInChildren<BaseScreenVisual>(true));
        }

        private void HandleEventScreenClose(EventScreenClose ev, bool wasQueued, Components comps)
        {
            CloseScreen(ev.ScreenName, comps);
            ev.OnClosed?.Invoke();
        }

        private void HandleEventScreensClose(EventScreensClose ev, bool wasQueued, Components comps)
        {
            foreach (ScreenName screenName in ev.ScreenNames)
            {
                CloseScreen(screenName, comps);
            }
            ev.OnClosed?.Invoke();
        }

        private void HandleEventScreenDestroy(EventScreenDestroy ev, bool wasQueued, Components comps)
        {
            BaseScreen screen = comps.screens.FindScreen(ev.ScreenName);
            if (screen != null)
            {
                DestroyScreen(screen, comps);
            }
        }

        /// <summary>
        /// Only a screen that closes on request is taken down; a screen that closes itself stays.
        /// </summary>
        private void CloseScreen(ScreenName screenName, Components comps)
        {
            BaseScreen screen = comps.screens.FindScreen(screenName);
            if (screen != null && screen.ClosesOnRequest)
            {
                DestroyScreen(screen, comps);
            }
        }

        private void DestroyScreen(BaseScreen screen, Components comps)
        {
            BaseScreenVisual visual = screen.GetVisual();
            screen.Deinitialize();
            comps.screens.screens.Remove(screen);
            if (visual != null)
            {
                Transform root = visual.transform;
                while (root.parent != null)
                {
                    root = root.parent;
                }
                UnityEngine.Object.Destroy(root.gameObject);
            }
        }
    }
}

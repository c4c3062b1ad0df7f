using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LansaLix.Ares;
using LansaLix.EcsEventSystem;
using UnityEngine;

namespace LansaLix
{
    /// <summary>
    /// The screens: opened, closed and destroyed through the screen events, and opened by the
    /// events and game states that bring a screen up. Opening a screen creates the screen class
    /// named for it (ScreenNameAttribute), initializes it with the open parameters and loads its
    /// visual from the resource it names. Each frame every screen is updated; the player's inputs
    /// go to the open screens, the newest first.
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
            // A screen opened by its own event is there to take it: it handles the event at its
            // first update, this same frame.
            eventHandlers.Subscribe<EventOpenPartyInviteScreen>(comps.events, (ev, wasQueued, c) => OpenScreen(ScreenName.PartyInvite, null, c));
            eventHandlers.Subscribe<EventOpenRadialMenuScreen>(comps.events, (ev, wasQueued, c) => OpenScreen(ScreenName.RadialMenu, null, c));
            // Between worlds there is no unit for the logbook: the world's entry opens the run's own.
            eventHandlers.Subscribe<EventOpenLogbookScreen>(comps.events, (ev, wasQueued, c) =>
            {
                if (currentGameState == GameState.World)
                {
                    OpenScreen(ScreenName.Logbook, null, c);
                }
            });
            eventHandlers.Subscribe<EventOnRunEnd>(comps.events, (ev, wasQueued, c) => OpenScreen(ScreenName.Logbook, null, c));
        }

        /// <summary>
        /// In the world the run's HUD is up, the logbook is there, hidden, from the run's
        /// beginning, and a ranked or daily-challenge run begins with its run start screen.
        /// </summary>
        public override void OnEnterState_World(Components comps)
        {
            currentGameState = GameState.World;
            OpenScreen(ScreenName.HudRunInfo, null, comps);
            OpenScreen(ScreenName.Logbook, null, comps);
            WorldGenerationDB.IReadonly worldGenerationDbRo = comps.appState.WorldClient.GetWorldStateRo().GetWorldGenerationDBRo();
            if (worldGenerationDbRo.GetIsRankedRun() || worldGenerationDbRo.GetIsDailyChallenge())
            {
                OpenScreen(ScreenName.RunStart, null, comps);
            }
        }

        /// <summary>
        /// Leaving the world closes the HUD and removes the run start screen and the logbook, shown
        /// or not, so the next run opens its own.
        /// </summary>
        public override void OnEnterState_WorldTransitionOut(Components comps, bool transitionInFailed)
        {
            CloseScreen(ScreenName.HudRunInfo, comps);
            foreach (ScreenName screenName in new[] { ScreenName.RunStart, ScreenName.Logbook })
            {
                BaseScreen screen = comps.screens.FindScreen(screenName);
                if (screen != null)
                {
                    DestroyScreen(screen, comps);
                }
            }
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
        /// A screen already there stays as it is; one still closing is ended first. A screen with
        /// no class of its own, or whose visual's resource is not there, is logged and left out.
        /// </summary>
        private void HandleEventScreenOpen(EventScreenOpen ev, bool wasQueued, Components comps)
        {
            OpenScreen(ev.ScreenName, ev.OpenParams as IScreenOpenParams, comps);
        }

        private void OpenScreen(ScreenName screenName, IScreenOpenParams openParams, Components comps)
        {
            BaseScreen existing = comps.screens.FindScreen(screenName);
            if (existing != null && !existing.IsClosing)
            {
                return;
            }
            if (existing != null)
            {
                DestroyScreen(existing, comps);
            }
            if (!screenTypes.TryGetValue(screenName, out Type screenType))
            {
                Log.Info(LogGroups.UI, $"No screen class for {screenName}");
                return;
            }
            var screen = (BaseScreen)Activator.CreateInstance(screenType);
            var prefab = Resources.Load<GameObject>(screen.GetVisualResourceName());
            if (prefab == null || prefab.GetComponentInChildren<BaseScreenVisual>(true) == null)
            {
                Log.Info(LogGroups.UI, $"No visual {screen.GetVisualResourceName()} for the screen {screenName}");
                return;
            }
            comps.screens.screens.Add(screen);
            screen.Initialize(comps.appState, currentGameState, openParams);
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

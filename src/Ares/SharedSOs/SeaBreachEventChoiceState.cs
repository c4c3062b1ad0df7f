/*
 * Runtime pairing of a sea-breach choice definition with the handle of the interactable spawned
 * for it and a flag for whether the choice can be picked now. Instances are built only through
 * Create, because every setter is private.
 */
namespace LansaLix.Ares.SharedSOs
{
    /// <summary>
    /// Class that combines both the adventure-specific SO as well as the instance snapshot data (in this case disabled-toggled).
    /// </summary>
    public sealed class SeaBreachEventChoiceState
    {
        public SeaBreachEventChoice EventChoice { get; private set;}
        public bool IsAvailableInCurrentState { get; private set; }
        /// <summary>
        /// Starts as InvalidEntity, so the handle stays invalid until Create assigns one.
        /// </summary>
        public EntityHandle EventChoiceInteractableHandle { get; private set; } = EntityHandle.InvalidEntity;

        public static SeaBreachEventChoiceState Create(SeaBreachEventChoice setEventChoice, EntityHandle setEventChoiceInteractableHandle, bool setIsAvailableInCurrentState)
        {
            // Create checks that the handle is valid before building the state. The availability
            // flag and the choice are taken as given.
            Log.Assert(LogGroups.Gameplay, setEventChoiceInteractableHandle.IsValid, $"Expected {nameof(setEventChoiceInteractableHandle)} to be valid");

            // The object initializer can assign the private setters because it runs inside the
            // class.
            SeaBreachEventChoiceState seaBreachEventChoiceState = new()
            {
                EventChoice = setEventChoice,
                EventChoiceInteractableHandle = setEventChoiceInteractableHandle,
                IsAvailableInCurrentState = setIsAvailableInCurrentState,
            };
            return seaBreachEventChoiceState;
        }
    }
}

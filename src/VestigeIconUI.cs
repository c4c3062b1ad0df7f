using LansaLix.Ares;
using UnityEngine;
using UnityEngine.Localization.Components;

namespace LansaLix
{
    /// <summary>
    /// The state of a vestige set as a card shows it.
    /// </summary>
    public sealed class VestigeSetState
    {
        public VestigeSetData SetData { get; }

        public VestigeSetState(VestigeSetData setData)
        {
            SetData = setData;
        }
    }

    /// <summary>
    /// One vestige set on a card: its name on a button whose hover shows the set's tooltip.
    /// </summary>
    public sealed class VestigeIconUI : MonoBehaviour
    {
        [SerializeField] private GameUIButton button;
        [SerializeField] private LocalizeStringEvent nameLocEvent;

        public GameUIButton Button => button;
        public VestigeSetState State { get; private set; }

        public void Set(VestigeSetState state)
        {
            State = state;
            LocalizationHelper.SetLocalization(nameLocEvent, state.SetData.NameKey, typeof(VestigeSetData));
            gameObject.SetActive(true);
        }
    }
}

// Stand-in for Unity Localization's LocalizeStringEvent (the Localization package is not rebuilt): a component that hands the text of its string reference to its listeners whenever the reference is set or refreshed.
using UnityEngine.Events;

namespace UnityEngine.Localization.Components
{
    public partial class LocalizeStringEvent : MonoBehaviour
    {
        [SerializeField] private LocalizedString stringReference = new LocalizedString();

        public UnityEvent<string> OnUpdateString { get; } = new UnityEvent<string>();

        public LocalizedString StringReference
        {
            get => stringReference;
            set
            {
                stringReference = value;
                RefreshString();
            }
        }

        public void RefreshString()
        {
            OnUpdateString.Invoke(stringReference?.GetLocalizedString() ?? string.Empty);
        }
    }
}

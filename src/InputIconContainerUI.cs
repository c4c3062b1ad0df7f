using UnityEngine;

namespace LansaLix
{
    /// <summary>
    /// The gamepad hints beside an area: what the buttons do there.
    /// </summary>
    public sealed class InputIconContainerUI : MonoBehaviour
    {
        public enum State
        {
            Inspect,
            ShowBCancel,
        }

        [SerializeField] private GameObject inspectIcons;
        [SerializeField] private GameObject bCancelIcons;

        public void SetState(State state)
        {
            inspectIcons.SetActive(state == State.Inspect);
            bCancelIcons.SetActive(state == State.ShowBCancel);
        }
    }
}

/*
 * Shows or hides a waiting indicator by turning its whole game object on or off.
 */
using UnityEngine;

namespace LansaLix
{
    /// <summary>
    /// A waiting indicator.
    /// </summary>
    public sealed class Spinner : MonoBehaviour
    {
        public void SetVisible(bool isVisible)
        {
            gameObject.SetActive(isVisible);
        }
    }
}

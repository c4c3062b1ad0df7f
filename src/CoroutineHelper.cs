using UnityEngine;

namespace LansaLix
{
    public static class CoroutineHelper
    {
        public static WaitForSeconds WaitForSeconds(float seconds) => new WaitForSeconds(seconds);
    }
}

namespace LansaLix
{
    /// <summary>
    /// The game's inputs as the screens read them: pointer and navigation events on a UI element,
    /// and the gamepad's buttons and sticks.
    /// </summary>
    public enum GameInputName
    {
        PointerClick,
        PointerEnter,
        PointerExit,
        NavEnter,
        NavExit,
        EscapeScreen,
        RadialMenu,
        AGeneric,
        BGeneric,
        XGeneric,
        YGeneric,
        LBGeneric,
        RBGeneric,
        LTGeneric,
        RTGeneric,
        R3Generic,
        DPadUpGeneric,
        DPadDownGeneric,
        LeftStickGeneric,
    }
}

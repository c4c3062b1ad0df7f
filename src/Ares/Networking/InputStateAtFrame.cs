/*
 * An input state tagged with the frame it belongs to, plus a flag that tells a real entry apart
 * from the default.
 */
namespace LansaLix.Ares.Networking
{
    public struct InputStateAtFrame
    {
        /// <summary>
        /// The default struct, so isValid is false, frame is 0 and inputState is its default; only
        /// the constructor sets isValid to true.
        /// </summary>
        public static readonly InputStateAtFrame Invalid = new InputStateAtFrame();
        
        public readonly bool        isValid;
        public readonly int         frame;
        public readonly InputState  inputState;

        public InputStateAtFrame(int setFrame, InputState setInputState)
        {
            isValid         = true;
            frame           = setFrame;
            inputState      = setInputState;
        }
    }
}

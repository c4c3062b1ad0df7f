using System.Text;

namespace LansaLix.Ares
{
    /// <summary>
    /// How far behind the server fell each time it emitted sim frames: grade A when it was on time,
    /// one grade lower for each frame behind, D_Minus from five frames on. The health record the
    /// backend keeps is Networking.ServerHealth.
    /// </summary>
    public sealed class ServerHealth
    {
        public enum Grade
        {
            A,
            B,
            B_Minus,
            C,
            D,
            D_Minus,
        }

        private readonly int[] numTimesBehindBy = new int[(int)Grade.D_Minus + 1];

        public int NumTimesEmittedSimFrames { get; private set; }

        public void OnEmittingSimFrames(int numFramesBehind)
        {
            ++NumTimesEmittedSimFrames;
            ++numTimesBehindBy[System.Math.Clamp(numFramesBehind, 0, (int)Grade.D_Minus)];
        }

        public int GetNumTimesBehindBy(Grade grade)
        {
            return numTimesBehindBy[(int)grade];
        }

        public string GetReport()
        {
            var report = new StringBuilder($"Server health: emitted sim frames {NumTimesEmittedSimFrames} times;");
            for (Grade grade = Grade.A; grade <= Grade.D_Minus; ++grade)
            {
                report.Append($" {grade} {GetNumTimesBehindBy(grade)}");
            }
            return report.ToString();
        }
    }
}

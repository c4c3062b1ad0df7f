/*
 * Keeps a fixed ring of samples. next is the slot the next value overwrites, and count grows until
 * the ring is full.
 */
namespace LansaLix
{
    /// <summary>
    /// The average, minimum and maximum of the last numSamples values added; each value is first
    /// clamped to [minValue, maxValue].
    /// </summary>
    public sealed class RunningAverage
    {
        private readonly float[] samples;
        private readonly float minValue;
        private readonly float maxValue;
        private int next;
        private int count;

        public RunningAverage(int numSamples, float setMinValue, float setMaxValue)
        {
            // numSamples must be at least 1, because AddValue indexes and wraps by this length.
            samples = new float[numSamples];
            minValue = setMinValue;
            maxValue = setMaxValue;
        }

        public bool IsEmpty => count == 0;
        public int NumValues => count;

        public float Average
        {
            get
            {
                float sum = 0;
                // Summing slots 0 to count-1 covers exactly the filled ones. Before the first wrap
                // these are the first count slots, and after it count equals the length.
                for (int i = 0; i < count; i++)
                    sum += samples[i];
                return count == 0 ? 0 : sum / count;
            }
        }

        public float Min
        {
            get
            {
                // The search starts at maxValue because every stored sample is clamped to at most
                // maxValue, so any sample can only lower it. Max mirrors this with minValue.
                float result = maxValue;
                for (int i = 0; i < count; i++)
                    result = System.Math.Min(result, samples[i]);
                return count == 0 ? 0 : result;
            }
        }

        public float Max
        {
            get
            {
                float result = minValue;
                for (int i = 0; i < count; i++)
                    result = System.Math.Max(result, samples[i]);
                return count == 0 ? 0 : result;
            }
        }

        public void Clear()
        {
            // The array is not cleared. Old values are ignored because every loop stops at count.
            next = 0;
            count = 0;
        }

        public void AddValue(float value)
        {
            // Example with 3 slots: the fourth value overwrites slot 0 and count stays 3.
            samples[next] = System.Math.Clamp(value, minValue, maxValue);
            next = (next + 1) % samples.Length;
            if (count < samples.Length)
                count++;
        }
    }
}

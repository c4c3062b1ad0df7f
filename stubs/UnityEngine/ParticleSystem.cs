// Stand-in for UnityEngine.ParticleSystem (the engine is not rebuilt): no particles are simulated; a system plays from Play until Stop, and its modules read and write the system's settings, as Unity's module handles do.
namespace UnityEngine
{
    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear,
        StopEmitting,
    }

    public enum ParticleSystemCurveMode
    {
        Constant,
        Curve,
        TwoCurves,
        TwoConstants,
    }

    public partial struct MinMaxCurve
    {
        public ParticleSystemCurveMode mode;
        public float constant;
        public float curveMultiplier;

        public MinMaxCurve(float constant)
        {
            mode = ParticleSystemCurveMode.Constant;
            this.constant = constant;
            curveMultiplier = 1f;
        }

        public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
    }

    public partial struct MinMaxGradient
    {
        public Color color;

        public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient { color = color };
    }

    public partial class ParticleSystem : Component
    {
        private MinMaxGradient startColor = Color.white;
        private MinMaxCurve startSize = 1f;
        private MinMaxCurve velocityY;

        public bool isPlaying { get; private set; }

        public MainModule main => new MainModule(this);

        public VelocityOverLifetimeModule velocityOverLifetime => new VelocityOverLifetimeModule(this);

        /// <summary>
        /// withChildren is ignored, so child systems do not start with this one, unlike Unity,
        /// where they do by default.
        /// </summary>
        public void Play(bool withChildren = true)
        {
            isPlaying = true;
        }

        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            isPlaying = false;
        }

        /// <summary>
        /// Turns false as soon as Stop is called, unlike Unity, where a stopped system stays alive
        /// until its emitted particles have died.
        /// </summary>
        public bool IsAlive(bool withChildren = true) => isPlaying;

        public partial struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public MinMaxGradient startColor
            {
                get => system.startColor;
                set => system.startColor = value;
            }

            public MinMaxCurve startSize
            {
                get => system.startSize;
                set => system.startSize = value;
            }
        }

        public partial struct VelocityOverLifetimeModule
        {
            private readonly ParticleSystem system;

            internal VelocityOverLifetimeModule(ParticleSystem system)
            {
                this.system = system;
            }

            public MinMaxCurve y
            {
                get => system.velocityY;
                set => system.velocityY = value;
            }
        }
    }

    public partial class ParticleSystemRenderer : Renderer
    {
    }
}

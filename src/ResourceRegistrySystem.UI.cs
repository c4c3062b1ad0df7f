namespace LansaLix
{
    public partial class ResourceRegistrySystem
    {
        public partial class State
        {
            /// <summary>
            /// The client's registered resources, read-only.
            /// </summary>
            public partial interface IReadonly
            {
            }
        }
    }
}

// Stand-in for UnityEngine (the engine is not rebuilt): what an object does once the engine, or the
// data loader in its place, has loaded its serialized fields.
namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnAfterDeserialize();
    }
}

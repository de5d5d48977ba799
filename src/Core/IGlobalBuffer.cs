/*
 * Store of untyped values keyed by GlobalBufferType, returned as a reference type the caller
 * chooses.
 */
namespace Core
{
    public interface IGlobalBuffer
    {
        void setDataOfType(GlobalBufferType type, object value);
        T getDataOfType<T>(GlobalBufferType type) where T : class;
        void removeFromBuffer(GlobalBufferType type);
    }
}

/*
 * Contract for reading and writing one settings object of reference type T.
 */
namespace Common.Store
{
    public interface ISettingStore<T>
        where T : class
    {
        T Read();
        void Write(T settings);
    }
}

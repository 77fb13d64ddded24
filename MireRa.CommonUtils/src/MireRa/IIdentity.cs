/*
 * Read-only ID of type T. With covariant T, an IIdentity<string> can be used as IIdentity<object>.
 */
namespace MireRa
{
    public interface IIdentity<out T>
    {
        T ID { get; }
    }
}

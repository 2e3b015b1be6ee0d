/*
 * Supplies a sub host's id together with its title and short name.
 */
namespace PRIRORA.ConsoleIO {
    public interface ILabelsSubHost {
        SubHostID SubHostId { get; }
        string Title { get; }
        string ShortName { get; }
    }
}

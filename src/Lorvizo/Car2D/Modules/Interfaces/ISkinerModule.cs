/*
 * An interface with no members, so implementing it requires no code.
 */
namespace Lorvizo.Car2D.Modules.Interfaces
{
    public interface ISkinerModule
    {
    }
}

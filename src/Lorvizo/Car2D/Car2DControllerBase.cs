/*
 * Base of a Car2D vehicle controller: the settings of the modules on its GameObject are saved and
 * loaded through Car2DModulesSettings.
 */
namespace Lorvizo.Car2D
{
    public abstract class Car2DControllerBase : Car2DModulesSettings
    {
    }
}

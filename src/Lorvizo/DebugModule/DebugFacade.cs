/*
 * Entry of the debug module: Init shows the FPS meter; isDebug marks a debug session.
 */
namespace Lorvizo.DebugModule
{
    public static class DebugFacade
    {
        public static bool isDebug;

        public static void Init()
        {
            FPSMetter.instance.Show();
        }
    }
}

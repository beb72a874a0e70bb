/*
 * Holds a single public float, GameTime, with no methods.
 */
namespace Moles
{
    class GlobalStats
    {
        public float GameTime;
    }
}

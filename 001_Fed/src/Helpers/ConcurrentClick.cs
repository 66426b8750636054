/*
 * Shared tap debounce. The first call returns false and sets a single static flag, which a delay
 * clears after ms milliseconds. Calls made in the meantime return true.
 */
namespace Fed.Helpers
{
    using System.Threading.Tasks;

    public static class ConcurrentClick
    {
        private static bool clicked;

        public static bool IsConcurrentClick(int ms)
        {
            if (clicked)
            {
                return true;
            }

            clicked = true;
            Task.Delay(ms).ContinueWith(x => clicked = false);
            return false;
        }
    }
}

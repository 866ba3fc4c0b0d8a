// Stand-in for the Live2D SDK, made for this project: only what the project's scripts call.

namespace live2d
{
    public static class Live2D
    {
        // The SDK sets itself up here; the stand-in has nothing to set up.
        public static void init()
        {
        }
    }
}

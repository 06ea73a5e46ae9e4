// Stand-in for UnityEngine's Application and RuntimePlatform (paths follow the program folder; the host sets the platform).
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsPlayer;
    }

    public enum RuntimePlatform
    {
        WindowsPlayer = 2,
        PS4 = 25
    }
}

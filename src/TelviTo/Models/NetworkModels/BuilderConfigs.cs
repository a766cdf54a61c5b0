/*
 * Build settings; APP_NAME and HOST are compile-time constants, while BUILD_PATH and DEVELOP_BUILD
 * are plain static fields that any code can change at runtime.
 */
namespace TelviTo.Models.NetworkModels
{
    public static class BuilderConfigs
    {
        public const string APP_NAME = "AceGame";
        public static string BUILD_PATH = @"C:\Projects\Game\ObmeniaGame\ClientBuilds\Build";
        public static bool DEVELOP_BUILD = false;
        public const string HOST = "s1.gameserver.example";
    }
}

using System.IO;

namespace RALLEVEL.Launcher.Repair
{
    public static class RepairHelpers
    {
        public static string GetRelativePath(string absolutePath)
        {
            // Strips the root folder plus one separator character; paths outside the root are
            // returned unchanged.
            if (absolutePath.StartsWith(Launcher.RallevelRootFolder))
                return absolutePath.Substring(Launcher.RallevelRootFolder.Length + 1);
		    return absolutePath;
        }

        public static string GetAbsolutePath(string relativePath)
        {
            // Rooted paths are passed through as they are, so already absolute input is never
            // combined with the root folder.
            if (!Path.IsPathRooted(relativePath))
                return Helpers.CombinePaths(Launcher.RallevelRootFolder, relativePath);
            return relativePath;
        }
    }
}

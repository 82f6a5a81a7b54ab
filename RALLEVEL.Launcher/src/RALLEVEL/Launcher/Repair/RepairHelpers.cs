using System.IO;

namespace RALLEVEL.Launcher.Repair
{
    public static class RepairHelpers
    {
        public static string GetRelativePath(string absolutePath)
        {
            // Strips the root folder plus one separator character; paths outside the root are
            // returned unchanged. Both are compared with the separators of Helpers.CombinePaths,
            // which built most of the paths.
            string rootFolder = Helpers.CombinePaths(Launcher.RallevelRootFolder);
            string path = Helpers.CombinePaths(absolutePath);
            if (path.StartsWith(rootFolder))
                return path.Substring(rootFolder.Length + 1);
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

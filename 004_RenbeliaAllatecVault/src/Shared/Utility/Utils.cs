/*
 * Platform helpers. OpenUrl hands a URL to the system, falling back to per-OS launchers.
 * GetFilesRecursive lists every file under a directory tree breadth first, logging and skipping
 * folders it cannot read.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Renbelia.Allatec.Vault.Shared.Utility;

public static class Utils
{
    public static void OpenUrl(string url)
    {
        // The direct Process.Start is tried first; any exception sends control to the per-OS
        // fallbacks.
        try
        {
            Process.Start(url);
        }
        catch
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                // Shell execute takes the URL as it is; no command line parses it, so nothing is
                // escaped.
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                Process.Start("xdg-open", url);
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
            {
                Process.Start("open", url);
            }
            else
            {
                // On platforms other than these three, the exception from the first attempt is
                // rethrown.
                throw;
            }
        }
    }

    /// <summary>
    /// Lazily yields file paths level by level using a queue. A directory that fails to list its
    /// subdirectories still has its files yielded. One that fails both is skipped, with only the
    /// errors written to standard error.
    /// </summary>
    public static IEnumerable<string> GetFilesRecursive(string path)
    {
        var queue = new Queue<string>();
        queue.Enqueue(path);

        while (queue.Count > 0)
        {
            // Reuses the parameter to hold the directory being scanned.
            path = queue.Dequeue();

            try
            {
                foreach (var p in Directory.GetDirectories(path))
                {
                    queue.Enqueue(p);
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
            }

            string[] files = null;

            try
            {
                files = Directory.GetFiles(path);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
            }

            if (files != null)
            {
                for (int i = 0; i < files.Length; i++)
                {
                    yield return files[i];
                }
            }
        }
    }
}

/*
 * Starts a copy of the gameprocess stub under a chosen file name, so the running process carries
 * that name, and gives it an image file to read. The constructor returns only after the stub
 * prints ready. Dispose kills the process and deletes its folder.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace ForceControl.Tests
{
    /// <summary>
    /// Runs the stand-in game process (stubs/gameprocess) under a game's process name with the
    /// given memory image, until disposed.
    /// </summary>
    sealed class StandInGame : IDisposable
    {
        readonly Process process;
        readonly string folder;

        /// <summary>The stand-in with one of the images in stubs/gameprocess/images.</summary>
        public static StandInGame FromImage(string processName, string imageName)
        {
            return new StandInGame(processName, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "images", imageName)));
        }

        public StandInGame(string processName, string image)
        {
            // Each instance gets a folder of its own, so two instances with the same process name
            // do not share files.
            folder = Path.Combine(Path.GetTempPath(), "standin-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string exe = Path.Combine(folder, processName);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "gameprocess"), exe);
            File.WriteAllText(Path.Combine(folder, "image.txt"), image);
            // The copy needs its execute bit before it can be started, which relies on a chmod
            // command being present.
            Process.Start("chmod", "+x \"" + exe + "\"").WaitForExit();
            process = Process.Start(new ProcessStartInfo(exe, "image.txt")
            {
                WorkingDirectory = folder,
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // ReadLine blocks until the stub writes its first line. Anything but ready, or the end
            // of output, ends the constructor with an exception.
            if (process.StandardOutput.ReadLine() != "ready")
                throw new InvalidOperationException("The stand-in game did not start");
        }

        public void Dispose()
        {
            // A second Dispose finds the folder gone and returns.
            if (!Directory.Exists(folder))
                return;
            if (!process.HasExited)
                process.Kill();
            process.WaitForExit();
            Directory.Delete(folder, true);
        }
    }
}

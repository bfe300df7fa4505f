using System;
using System.IO;

namespace DormeZa {
    /// <summary>
    /// Finds a program the way the command prompt would: first in this program's own folder,
    /// then in each folder on PATH.
    /// </summary>
    public class PathVetter {
        public bool Vet(string program) {
            if (String.IsNullOrEmpty(program))
                return false;

            string[] folders = (Environment.GetEnvironmentVariable("PATH") ?? "").Split(Path.PathSeparator);
            if (File.Exists(Path.Combine(SIM.SIM_EXE_PATH, program)))
                return true;

            foreach (string folder in folders) {
                try {
                    if (folder.Length > 0 && File.Exists(Path.Combine(folder, program)))
                        return true;
                }
                catch {
                    // a PATH entry with characters a path cannot hold is skipped
                }
            }
            return false;
        }
    }
}

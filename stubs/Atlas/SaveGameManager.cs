// Stand-in for the publisher SDK's save files (atlas.SaveGameManager): files in the persistent data
// folder; a load hands back an ANSI copy in unmanaged memory, as the native library would.
using System;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;

namespace atlas
{
    public class SaveGameManager
    {
        const int FILE_NOT_FOUND = -1;

        static string PathOf(string fileName)
        {
            return Path.Combine(Application.persistentDataPath, fileName);
        }

        public static int SaveGame(string fileName, string data, int length)
        {
            File.WriteAllText(PathOf(fileName), data);
            return 0;
        }

        public static int LoadGame(string fileName, ref IntPtr data, ref int size)
        {
            if (!File.Exists(PathOf(fileName)))
            {
                return FILE_NOT_FOUND;
            }
            string text = File.ReadAllText(PathOf(fileName));
            data = Marshal.StringToHGlobalAnsi(text);
            size = text.Length;
            return 0;
        }
    }
}

// Stand-in for the device side of the share plugin (Java class com.share_tool.ShareTool) and the clipboard plugin (com.my.MyClipboardManager): the share sheet prints and keeps what it was given, the gallery is a folder under the data folder, the clipboard keeps its text.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace ShareTool
{
    public static class ShareToolNative
    {
        public const string ClassName = "com.share_tool.ShareTool";
        public const string ClipboardClassName = "com.my.MyClipboardManager";

        // What reached the share sheet, oldest first: the text, or the image's uri.
        public static readonly List<string> Shared = new List<string>();

        public static string Clipboard { get; private set; }

        public static string GalleryPath => Path.Combine(Application.persistentDataPath, "Gallery");

        static ShareToolNative()
        {
            EngineLoop.Resetting += () =>
            {
                Shared.Clear();
                Clipboard = null;
            };
        }

        internal static object Call(string method, object[] args)
        {
            switch (method)
            {
                case "share":
                    Share((string)args[2]);
                    return null;
                case "shareImage":
                    Share((string)args[3]);
                    return null;
                case "saveIntoGallery":
                    return SaveIntoGallery((string)args[0], (string)args[1]);
                case "copyToClipboard":
                    Clipboard = (string)args[1];
                    return null;
            }
            return null;
        }

        private static void Share(string shared)
        {
            Console.WriteLine("Share sheet: " + shared);
            Shared.Add(shared);
        }

        // The picture is copied into the gallery under its title; false when there is no such file.
        private static bool SaveIntoGallery(string path, string title)
        {
            if (!File.Exists(path))
            {
                return false;
            }
            Directory.CreateDirectory(GalleryPath);
            File.Copy(path, Path.Combine(GalleryPath, title + Path.GetExtension(path)), true);
            return true;
        }
    }
}

// Stand-in for the device side of the share plugin (Java class com.share_tool.ShareTool) and the clipboard plugin (com.my.MyClipboardManager): the share sheet keeps and prints what it was given, the gallery is a folder under the data folder, the clipboard keeps its text.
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

        // What reached the share sheet, oldest first: the text, or the image's or video's uri.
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
                    return Share((string)args[2]);
                case "shareImage":
                case "shareVideo":
                    return Share((string)args[3]);
                case "saveIntoGallery":
                    return SaveIntoGallery((string)args[0], (string)args[1]);
                case "copyToClipboard":
                    Clipboard = (string)args[1];
                    return null;
            }
            return null;
        }

        // The share sheet prints what it got.
        private static object Share(string item)
        {
            Shared.Add(item);
            Console.WriteLine("share sheet: " + item);
            return null;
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

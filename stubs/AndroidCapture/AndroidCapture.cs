// Stand-in for the AndroidCapture video encoder plugin: frames are kept as PNG files, and the "video" is a file that lists them in play order.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class AndroidCapture
{
    private static readonly List<string> s_frames = new List<string>();
    private static string s_folder;
    private static Action<string> s_handler;
    private static int s_fileCount;

    // The share type the last session was opened with, and the video it made (stand-in only).
    public static int ShareType { get; private set; }
    public static string LastVideoPath { get; private set; }

    // A session lives in the data folder it was opened in.
    private static bool IsOpen => s_folder != null && s_folder.StartsWith(Application.persistentDataPath, StringComparison.Ordinal);

    // Opens a new session: a fresh folder under the data folder, no frames yet.
    public static void Init(Action<string> handler, int shareType)
    {
        string root = Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "AndroidCapture")).FullName;
        s_folder = Path.Combine(Application.persistentDataPath, "AndroidCapture", "video_" + Directory.GetDirectories(root).Length);
        Directory.CreateDirectory(s_folder);
        s_handler = handler;
        ShareType = shareType;
        s_frames.Clear();
        s_fileCount = 0;
    }

    public static void AddFrame(byte[] png)
    {
        AddFrame(png, 1, false);
    }

    // The frame is written once and shown count times; isLast is only a hint to the encoder, the video ends at ConverImageToVideo.
    public static void AddFrame(byte[] png, int count, bool isLast)
    {
        if (!IsOpen)
        {
            Debug.LogWarning("AndroidCapture: a frame before Init is dropped.");
            return;
        }
        string name = "frame_" + (s_fileCount++).ToString("D5") + ".png";
        File.WriteAllBytes(Path.Combine(s_folder, name), png);
        for (int i = 0; i < count; i++)
        {
            s_frames.Add(name);
        }
    }

    // Writes video.txt (one frame file a line) and closes the session; the handler gets its path on the next frame.
    public static void ConverImageToVideo()
    {
        if (!IsOpen)
        {
            Debug.LogWarning("AndroidCapture: no session to convert.");
            return;
        }
        string path = Path.Combine(s_folder, "video.txt");
        File.WriteAllLines(path, s_frames);
        LastVideoPath = path;
        Action<string> handler = s_handler;
        s_folder = null;
        s_handler = null;
        EngineLoop.Post(() => handler?.Invoke(path));
    }
}

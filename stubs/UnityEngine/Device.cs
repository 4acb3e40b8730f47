// Stand-in for UnityEngine's Screen, Input, SystemInfo, CrashReport and the device enums: a fixed 1080x1920 phone.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        WebGLPlayer = 17,
        WSAPlayerX86 = 18,
        WSAPlayerX64 = 19,
        WSAPlayerARM = 20,
        PS4 = 25,
        XboxOne = 27,
        tvOS = 31,
        Switch = 32
    }

    public enum SystemLanguage
    {
        Afrikaans = 0,
        Arabic = 1,
        Basque = 2,
        Belarusian = 3,
        Bulgarian = 4,
        Catalan = 5,
        Chinese = 6,
        Czech = 7,
        Danish = 8,
        Dutch = 9,
        English = 10,
        Estonian = 11,
        Faroese = 12,
        Finnish = 13,
        French = 14,
        German = 15,
        Greek = 16,
        Hebrew = 17,
        Hungarian = 18,
        Icelandic = 19,
        Indonesian = 20,
        Italian = 21,
        Japanese = 22,
        Korean = 23,
        Latvian = 24,
        Lithuanian = 25,
        Norwegian = 26,
        Polish = 27,
        Portuguese = 28,
        Romanian = 29,
        Russian = 30,
        SerboCroatian = 31,
        Slovak = 32,
        Slovenian = 33,
        Spanish = 34,
        Swedish = 35,
        Thai = 36,
        Turkish = 37,
        Ukrainian = 38,
        Vietnamese = 39,
        ChineseSimplified = 40,
        ChineseTraditional = 41,
        Unknown = 42
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public enum BatteryStatus
    {
        Unknown = 0,
        Charging = 1,
        Discharging = 2,
        NotCharging = 3,
        Full = 4
    }

    public enum DeviceType
    {
        Unknown = 0,
        Handheld = 1,
        Console = 2,
        Desktop = 3
    }

    public enum OperatingSystemFamily
    {
        Other = 0,
        MacOSX = 1,
        Windows = 2,
        Linux = 3
    }

    // The host may change the size with Screen.SetResolution.
    public static class Screen
    {
        private static int s_Width = 1080;
        private static int s_Height = 1920;

        public static int width
        {
            get { return s_Width; }
        }

        public static int height
        {
            get { return s_Height; }
        }

        /// <summary>
        /// Always 440 here; Unity reports the density of the actual screen.
        /// </summary>
        public static float dpi
        {
            get { return 440f; }
        }

        public static bool fullScreen { get; set; } = true;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            if (width <= 0 || height <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(width), "The resolution must be positive.");
            }
            s_Width = width;
            s_Height = height;
            fullScreen = fullscreen;
        }
    }

    // A finger on the screen: where it is and how far it moved since the last frame.
    public struct Touch
    {
        /// <summary>
        /// Only position and deltaPosition exist here; Unity's Touch also has fingerId, phase,
        /// tapCount and more.
        /// </summary>
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
    }

    // The host moves the pointer and presses buttons with SetMouse, and puts fingers on the screen with SetTouches; the
    // frame loop calls EndFrame, which ends the one-frame Down and Up states.
    public static class Input
    {
        /// <summary>
        /// This stub has no GetMouseButton, GetMouseButtonDown or GetMouseButtonUp, which Unity's
        /// Input has, so the held, down and up states recorded below are not read through this
        /// class.
        /// </summary>
        private const int ButtonCount = 3;

        private static readonly bool[] s_Held = new bool[ButtonCount];
        private static readonly bool[] s_Down = new bool[ButtonCount];
        private static readonly bool[] s_Up = new bool[ButtonCount];

        private static Touch[] s_Touches = new Touch[0];

        /// <summary>
        /// Settable here so the host can place the pointer; Unity's mousePosition is read-only.
        /// </summary>
        public static Vector3 mousePosition { get; set; }

        public static int touchCount => s_Touches.Length;

        public static Touch GetTouch(int index)
        {
            return s_Touches[index];
        }

        // Stand-in only: the fingers on the screen from now on.
        public static void SetTouches(params Touch[] touches)
        {
            s_Touches = touches;
        }

        public static void SetMouse(Vector3 position, bool pressed)
        {
            SetMouse(position, pressed, 0);
        }

        public static void SetMouse(Vector3 position, bool pressed, int button)
        {
            int index = CheckButton(button);
            mousePosition = position;
            if (pressed && !s_Held[index])
            {
                s_Down[index] = true;
            }
            else if (!pressed && s_Held[index])
            {
                s_Up[index] = true;
            }
            s_Held[index] = pressed;
        }

        internal static void EndFrame()
        {
            Array.Clear(s_Down, 0, ButtonCount);
            Array.Clear(s_Up, 0, ButtonCount);
        }

        internal static void Reset()
        {
            mousePosition = new Vector3(0f, 0f, 0f);
            s_Touches = new Touch[0];
            Array.Clear(s_Held, 0, ButtonCount);
            EndFrame();
        }

        private static int CheckButton(int button)
        {
            if (button < 0 || button >= ButtonCount)
            {
                throw new ArgumentException("Invalid mouse button index " + button + ".", nameof(button));
            }
            return button;
        }
    }

    /// <summary>
    /// Every property here returns a fixed value except operatingSystem, processorCount and the
    /// architecture in processorType, which come from the host process; Unity's SystemInfo reports
    /// the hardware the player runs on.
    /// </summary>
    public static class SystemInfo
    {
        public static string deviceModel
        {
            get { return "Stand-in device"; }
        }

        public static DeviceType deviceType
        {
            get { return DeviceType.Handheld; }
        }

        public static string deviceUniqueIdentifier
        {
            get { return "00000000-0000-4000-8000-000000000000"; }
        }

        public static string operatingSystem
        {
            get { return Environment.OSVersion.ToString(); }
        }

        public static OperatingSystemFamily operatingSystemFamily
        {
            get { return OperatingSystemFamily.Other; }
        }

        public static string processorType
        {
            get { return "Stand-in CPU (" + RuntimeInformation.ProcessArchitecture + ")"; }
        }

        public static int processorCount
        {
            get { return Environment.ProcessorCount; }
        }

        public static int processorFrequency
        {
            get { return 2000; }
        }

        public static int systemMemorySize
        {
            get { return 4096; }
        }

        public static float batteryLevel
        {
            get { return 1f; }
        }

        public static BatteryStatus batteryStatus
        {
            get { return BatteryStatus.Full; }
        }

        public static string graphicsDeviceName
        {
            get { return "Stand-in GPU"; }
        }

        public static string graphicsDeviceVersion
        {
            get { return "OpenGL ES 3.0 (stand-in)"; }
        }

        public static int graphicsMemorySize
        {
            get { return 1024; }
        }

        public static bool graphicsMultiThreaded
        {
            get { return false; }
        }

        public static int graphicsShaderLevel
        {
            get { return 35; }
        }

        public static int maxTextureSize
        {
            get { return 8192; }
        }

        public static int supportedRenderTargetCount
        {
            get { return 4; }
        }

        public static bool supports2DArrayTextures
        {
            get { return true; }
        }

        public static bool supports3DRenderTextures
        {
            get { return true; }
        }

        public static bool supports3DTextures
        {
            get { return true; }
        }
    }

    // No crash happened on this device: there is never a last report.
    public sealed class CrashReport
    {
        public readonly DateTime time;
        public readonly string text;

        public static CrashReport lastReport
        {
            get { return null; }
        }
    }
}

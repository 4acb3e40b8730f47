// Stand-in for the ElicitIce image picker plugin: asks the device for a picture from the gallery or the camera; the device answers with the native message OnImagePicked(path of the picked file, or "" if cancelled) to the object "ImagePicker".
using System;
using UnityEngine;

namespace ElicitIce
{
    public class ImagePicker : MonoBehaviour
    {
        public const string ObjectName = "ImagePicker";

        private static Action<string> s_onPicked;

        // What the device was asked for ("gallery" or "camera") until it answers; null when nothing is asked.
        public static string Request { get; private set; }

        public static void Open(bool camera, Action<string> onPicked)
        {
            if (GameObject.Find(ObjectName) == null)
            {
                DontDestroyOnLoad(new GameObject(ObjectName, typeof(ImagePicker)));
            }
            s_onPicked = onPicked;
            Request = camera ? "camera" : "gallery";
        }

        private void OnImagePicked(string path)
        {
            Action<string> onPicked = s_onPicked;
            s_onPicked = null;
            Request = null;
            if (onPicked != null)
            {
                onPicked(path);
            }
        }
    }
}

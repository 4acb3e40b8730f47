// Stand-in for UnityEngine.SceneManagement: one loaded scene, "Main" (build index 0), unless the host makes and
// activates another with CreateScene and SetActiveScene.
using System;

namespace UnityEngine.SceneManagement
{
    public struct Scene : IEquatable<Scene>
    {
        private readonly string m_Name;
        private readonly int m_BuildIndex;

        internal Scene(string name, int buildIndex)
        {
            m_Name = name;
            m_BuildIndex = buildIndex;
        }

        public string name
        {
            get { return m_Name; }
        }

        public bool IsValid()
        {
            return m_Name != null;
        }

        public bool Equals(Scene other)
        {
            // Scenes created with the same name compare equal here. Unity compares scene handles,
            // so each CreateScene call gives a distinct scene.
            return m_Name == other.m_Name && m_BuildIndex == other.m_BuildIndex;
        }

        public override bool Equals(object obj)
        {
            return obj is Scene && Equals((Scene)obj);
        }

        public override int GetHashCode()
        {
            return (m_Name ?? string.Empty).GetHashCode() ^ m_BuildIndex;
        }

        public static bool operator ==(Scene a, Scene b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(Scene a, Scene b)
        {
            return !a.Equals(b);
        }
    }

    public static class SceneManager
    {
        private static Scene s_Active = new Scene("Main", 0);

        public static Scene GetActiveScene()
        {
            return s_Active;
        }

        // A scene made at run time has build index -1, as in Unity.
        public static Scene CreateScene(string sceneName)
        {
            if (string.IsNullOrEmpty(sceneName))
            {
                throw new ArgumentException("A scene needs a name.", nameof(sceneName));
            }
            return new Scene(sceneName, -1);
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.IsValid())
            {
                return false;
            }
            s_Active = scene;
            return true;
        }
    }
}

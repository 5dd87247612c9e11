// Stand-in for UnityEngine (Unity engine): UnityEngine.Object with Unity's null rule. Not the real library.
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    public enum FindObjectsSortMode
    {
        None = 0
    }

#pragma warning disable CS0660, CS0661
    /// <summary>
    /// Equals and GetHashCode are not overridden here, so Equals compares references and ignores
    /// the destroyed state, unlike Unity's Object.Equals, which applies the same null rule as ==.
    /// </summary>
    public class Object
    {
        private string m_Name = "";
        internal bool m_Destroyed;
        internal bool m_PendingDestroy;

        public string name
        {
            get { return this is Component c ? c.m_GameObject.m_Name : m_Name; }
            set
            {
                if (this is Component c)
                {
                    c.m_GameObject.m_Name = value;
                }
                else
                {
                    m_Name = value;
                }
            }
        }

        internal static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.m_Destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a);
            bool bNull = IsNull(b);
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent);
        }

        public static void Destroy(Object obj)
        {
            Player.Destroy(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            Player.DontDestroyOnLoad(target);
        }

        public static T FindFirstObjectByType<T>() where T : Object
        {
            foreach (T found in Player.FindObjects<T>())
            {
                return found;
            }
            return null;
        }

        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object
        {
            return new List<T>(Player.FindObjects<T>()).ToArray();
        }

        public override string ToString()
        {
            return IsNull(this) ? "null" : name + " (" + GetType().FullName + ")";
        }
    }
#pragma warning restore CS0660, CS0661
}

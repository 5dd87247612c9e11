// Stand-in for UnityEngine (Unity engine): Component, Behaviour, MonoBehaviour, ScriptableObject. Not the real library.
using System;
using System.Collections;
using StandIn;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_Awoken;
        internal bool m_EnableSent;
        internal bool m_Started;

        public GameObject gameObject => m_GameObject;

        public Transform transform => m_GameObject.m_Transform;

        public T GetComponent<T>()
        {
            return m_GameObject.GetComponent<T>();
        }

        public T GetComponentInParent<T>()
        {
            return m_GameObject.GetComponentInParent<T>();
        }

        internal virtual bool IsEnabled => true;
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled != value)
                {
                    m_Enabled = value;
                    Player.Wake(this);
                }
            }
        }

        internal override bool IsEnabled => m_Enabled;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Player.StartCoroutine(this, routine);
        }

        public void StopAllCoroutines()
        {
            Player.StopCoroutines(this);
        }

        public void Invoke(string methodName, float time)
        {
            Player.Invoke(this, methodName, time);
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        internal static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject created = (ScriptableObject)Activator.CreateInstance(type, true);
            // No Awake or OnEnable is sent here, unlike Unity's CreateInstance, which sends both.
            Serialization.Fill(created);
            return created;
        }
    }
}

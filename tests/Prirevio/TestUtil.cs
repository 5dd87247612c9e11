using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Tests.Prirevio
{
    // Sets private [SerializeField] fields as Unity's deserializer would, and the few steps the tests share.
    internal static class TestUtil
    {
        // Sets the field at a dotted path, e.g. "m_State.m_Visual.m_Color", looking in base classes too.
        public static T Set<T>(T target, string path, object value)
        {
            object owner = target;
            string[] names = path.Split('.');
            for (int i = 0; i < names.Length - 1; i++)
            {
                owner = Field(owner.GetType(), names[i]).GetValue(owner);
            }
            Field(owner.GetType(), names[names.Length - 1]).SetValue(owner, value);
            return target;
        }

        // A static field a stand-in keeps for what only the platform shows (the cursor).
        public static object Get(Type type, string name) => Field(type, name).GetValue(null);

        // A static field, such as a cached singleton.
        public static void SetStatic(Type type, string name, object value) => Field(type, name).SetValue(null, value);

        private static FieldInfo Field(Type type, string name)
        {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
            for (Type t = type; t != null; t = t.BaseType)
            {
                if (t.GetField(name, all) is FieldInfo field)
                {
                    return field;
                }
            }
            throw new MissingFieldException(type.Name, name);
        }

        // An inactive object, so fields can be set before Awake, as in a scene being loaded.
        public static GameObject Inactive(string name)
        {
            GameObject go = new GameObject(name);
            go.SetActive(false);
            return go;
        }

        // A fresh persistentDataPath folder; the returned action removes it and restores the setting.
        public static Action FreshDataPath()
        {
            const string key = "UNITY_PERSISTENT_DATA_PATH";
            string previous = Environment.GetEnvironmentVariable(key);
            Environment.SetEnvironmentVariable(key, Path.Combine(Path.GetTempPath(), "prirevio-" + Guid.NewGuid().ToString("N")));
            return () =>
            {
                Directory.Delete(Application.persistentDataPath, true);
                Environment.SetEnvironmentVariable(key, previous);
            };
        }

        public static void Near(Vector3 expected, Vector3 actual)
        {
            Assert.True(Vector3.Distance(expected, actual) <= 1e-4f, "expected " + expected + " but was " + actual);
        }
    }
}

/*
 * Buffers PlayerPrefs writes in memory. Setters put changed values into a dictionary of typed
 * entries, getters look there before PlayerPrefs, and Save writes each entry, calls
 * PlayerPrefs.Save and empties the buffer. Load instead discards the buffer: it rereads each
 * buffered key from PlayerPrefs and raises change or delete events where the stored value differs
 * or is gone. Passing saveImmediately writes straight to PlayerPrefs and drops any buffered entry
 * for that key. Each setter first compares with the current value and does nothing, raising no
 * event, when the values match.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prirevio.FileSystem
{
    public static class PlayerPrefsManager
    {
        public static event Action PreSaveToDiskEvent;
        public static event Action PostSaveToDiskEvent;

        public static event Action DeleteEvent;

        public static event Action<string, object> VariableChangedEvent;
        public static event Action<string> VariableDeletedEvent;

        private static Dictionary<string, ISerializeable> m_ChangedData = new Dictionary<string, ISerializeable>();
        /// <summary>
        /// True only while Load walks the buffer, so getters called from its event handlers read
        /// stored values, not entries about to be dropped.
        /// </summary>
        private static bool m_IsClearingChangedData = false;

        /// <summary>
        /// PreSaveToDiskEvent fires before the flush, so values its handlers set are written in the
        /// same save.
        /// </summary>
        public static void Save()
        {
            PreSaveToDiskEvent?.Invoke();
            foreach (KeyValuePair<string, ISerializeable> kvp in m_ChangedData)
            {
                kvp.Value.Serialize(kvp.Key);
            }

            PlayerPrefs.Save();
            m_ChangedData.Clear();
            PostSaveToDiskEvent?.Invoke();
        }

        public static void Load()
        {
            m_IsClearingChangedData = true;
            // A buffered key missing from PlayerPrefs counts as deleted. Otherwise an event fires
            // only when the stored value differs from the discarded one.
            foreach (KeyValuePair<string, ISerializeable> kvp in m_ChangedData)
            {
                if (PlayerPrefs.HasKey(kvp.Key))
                {
                    var oldValue = kvp.Value.Value;
                    kvp.Value.Deserialize(kvp.Key);
                    if (!oldValue.Equals(kvp.Value.Value))
                        VariableChangedEvent?.Invoke(kvp.Key, kvp.Value.Value);
                }
                else
                {
                    VariableDeletedEvent?.Invoke(kvp.Key);
                }
            }

            m_ChangedData.Clear();
            m_IsClearingChangedData = false;
        }

        public static void DeleteAll()
        {
            m_ChangedData.Clear();
            PlayerPrefs.DeleteAll();
            DeleteEvent?.Invoke();
        }

        /// <summary>
        /// Does nothing when the key is neither buffered nor stored. Otherwise it removes the key
        /// from both.
        /// </summary>
        public static void DeleteKey(string key)
        {
            if (!HasKey(key))
                return;

            m_ChangedData.Remove(key);
            PlayerPrefs.DeleteKey(key);
            VariableDeletedEvent?.Invoke(key);
        }

        public static bool HasKey(string key)
        {
            if (m_ChangedData.ContainsKey(key))
                return true;

            return PlayerPrefs.HasKey(key);
        }

        /// <summary>
        /// A buffered entry is unboxed directly, so a key must be read with the getter that matches
        /// the setter that buffered it.
        /// </summary>
        public static int GetInt(string key, int defaultValue = -1)
        {
            if (!m_IsClearingChangedData && m_ChangedData.ContainsKey(key))
            {
                return (int)m_ChangedData[key].Value;
            }

            return PlayerPrefs.GetInt(key, defaultValue);
        }

        public static float GetFloat(string key, float defaultValue = -1f)
        {
            if (!m_IsClearingChangedData && m_ChangedData.ContainsKey(key))
            {
                return (float) m_ChangedData[key].Value;
            }

            return PlayerPrefs.GetFloat(key, defaultValue);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            if (!m_IsClearingChangedData && m_ChangedData.ContainsKey(key))
            {
                return (string)m_ChangedData[key].Value;
            }

            return PlayerPrefs.GetString(key, defaultValue);
        }

        /// <summary>
        /// Stored as an int. Only 1 reads as true, so a stored 2 gives false.
        /// </summary>
        public static bool GetBool(string key, bool defaultValue = false)
        {
            return GetInt(key, defaultValue ? 1 : 0) == 1;
        }
        
        /// <summary>
        /// Stored as RGB hex without '#', which is added here. An absent key gives just "#", and
        /// any text that fails to parse gives white.
        /// </summary>
        public static Color GetColor(string key)
        {
            Color color = Color.white;
            if (!ColorUtility.TryParseHtmlString("#" + GetString(key), out color))
            {
                color = Color.white;
            }

            return color;
        }

        /// <summary>
        /// An absent value gives DateTime.MinValue, and so does text that TryParse rejects, since
        /// TryParse sets MinValue on failure. Parsing uses the current culture.
        /// </summary>
        public static DateTime GetDateTime(string key)
        {
            var datum = GetString(key, string.Empty);
            var dateTime = DateTime.MinValue;
            if(!string.IsNullOrEmpty(datum))
                DateTime.TryParse(datum, out dateTime);

            return dateTime;
        }

        /// <summary>
        /// The comparison uses the -1 default, so SetInt(key, -1) on a key with no value stores
        /// nothing and returns false.
        /// </summary>
        public static bool SetInt(string key, int value, bool saveImmediately = false)
        {
            if (PlayerPrefsManager.GetInt(key, -1) == value)
                return false;

            if (!saveImmediately)
                m_ChangedData[key] = new SaveGameIntVariable(value);
            else
            {
                // The immediate write wins over a value still waiting in the buffer.
                m_ChangedData.Remove(key);
                PlayerPrefs.SetInt(key, value);
            }

            VariableChangedEvent?.Invoke(key, value);
            return true;
        }

        public static void SetFloat(string key, float value, bool saveImmediately = false)
        {
            if (PlayerPrefsManager.GetFloat(key, -1f) == value)
                return;

            if (!saveImmediately)
                m_ChangedData[key] = new SaveGameFloatVariable(value);
            else
            {
                m_ChangedData.Remove(key);
                PlayerPrefs.SetFloat(key, value);
            }

            VariableChangedEvent?.Invoke(key, value);
        }

        public static void SetString(string key, string value, bool saveImmediately = false)
        {
            if (PlayerPrefsManager.GetString(key, "") == value)
                return;
            
            if (!saveImmediately)
                m_ChangedData[key] = new SaveGameStringVariable(value);
            else
            {
                m_ChangedData.Remove(key);
                PlayerPrefs.SetString(key, value);
            }
            
            VariableChangedEvent?.Invoke(key, value);
        }

        public static void SetBool(string key, bool value, bool saveImmediately = false)
        {
            // Setting false on a key with no value matches the false default and stores nothing.
            if (PlayerPrefsManager.GetBool(key) == value)
                return;

            int v = 0;
            if (value)
                v = 1;
            
            if (!saveImmediately)
                m_ChangedData[key] = new SaveGameIntVariable(v);
            else
            {
                m_ChangedData.Remove(key);
                PlayerPrefs.SetInt(key, v);
            }
            
            VariableChangedEvent?.Invoke(key, value);
        }

        public static void SetColor(string key, Color value, bool saveImmediately = false)
        {
            if (GetColor(key) == value)
                return;

            // Alpha is dropped: Color(1, 0, 0, 0.5f) is stored as "FF0000" and reads back with
            // alpha 1.
            var htmlString = ColorUtility.ToHtmlStringRGB(value);
            if (!saveImmediately)
                m_ChangedData[key] = new SaveGameStringVariable(htmlString);
            else
            {
                m_ChangedData.Remove(key);
                PlayerPrefs.SetString(key, htmlString);
            }
            
            VariableChangedEvent?.Invoke(key, value);
        }

        public static void SetDateTime(string key, DateTime value, bool saveImmediately = false)
        {
            if (PlayerPrefsManager.GetDateTime(key) == value)
                return;
            // Whole seconds only, so a value with milliseconds reads back truncated and never
            // matches the check above.
            var datum = value.ToString("yyyy-MM-dd HH:mm:ss");

            if (!saveImmediately)
                m_ChangedData[key] = new SaveGameStringVariable(datum);
            else
            {
                m_ChangedData.Remove(key);
                PlayerPrefs.SetString(key, datum);
            }
            
            VariableChangedEvent?.Invoke(key, value);
        }

        /// <summary>
        /// Value gives getters and Load the boxed value. Serialize writes it to PlayerPrefs under
        /// the key, and Deserialize replaces it with the stored value.
        /// </summary>
        private interface ISerializeable
        {
            object Value { get; }
            void Serialize(string key);
            void Deserialize(string key);
        }

        /// <summary>
        /// Also used for booleans, stored as 1 or 0.
        /// </summary>
        private class SaveGameIntVariable : ISerializeable
        {
            private int m_Value;
            public object Value => m_Value;

            public SaveGameIntVariable(int value)
            {
                m_Value = value;
            }
            
            public void Serialize(string key)
            {
                PlayerPrefs.SetInt(key, m_Value);
            }

            public void Deserialize(string key)
            {
                m_Value = PlayerPrefs.GetInt(key);
            }
        }
        
        private class SaveGameFloatVariable : ISerializeable
        {
            private float m_Value;
            public object Value => m_Value;

            public SaveGameFloatVariable(float value)
            {
                m_Value = value;
            }
            
            public void Serialize(string key)
            {
                PlayerPrefs.SetFloat(key, m_Value);
            }

            public void Deserialize(string key)
            {
                m_Value = PlayerPrefs.GetFloat(key);
            }
        }

        /// <summary>
        /// Also used for colours and dates, stored as text.
        /// </summary>
        private class SaveGameStringVariable : ISerializeable
        {
            private string m_Value;
            public object Value => m_Value;

            public SaveGameStringVariable(string value)
            {
                m_Value = value;
            }
            
            public void Serialize(string key)
            {
                PlayerPrefs.SetString(key, m_Value);
            }

            public void Deserialize(string key)
            {
                m_Value = PlayerPrefs.GetString(key);
            }
        }
    }
}

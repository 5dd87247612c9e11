/*
 * Typed key/value settings that can be reset to a default and written to or read from a SimpleJSON
 * node. Each subclass pairs a value with a defaultValue. Serialize writes an object with a type
 * tag under "type" and the value under "value", while Deserialize reads only "value", so the
 * loader must pick the subclass from the tag before calling it. GetValue and SetValue cross the
 * generic boundary by boxing to object and unboxing, so the requested type must match the stored
 * field type exactly.
 */
using UnityEngine;
using SimpleJSON;


namespace CyreFen
{
    [System.Serializable]
    public abstract class BaseSetting
    {
        /// <summary>
        /// UserSaveGame finds settings by comparing this string, and uses it as the property name
        /// in the saved JSON object.
        /// </summary>
        [SerializeField]
        public string key;

        public abstract void ResetToDefault();

        public abstract JSONNode Serialize();
        public abstract void Deserialize(JSONNode node);

        /// <summary>
        /// Serialize writes the returned tag, and it must equal a case label in UserSaveGame.Load,
        /// or the setting is dropped on reload.
        /// </summary>
        public abstract string GetSettingType();

        public override string ToString()
        {
           return $"{key} ({GetSettingType()})";
        }
        /// <summary>
        /// Unboxing through object needs an exact type match: GetValue&lt;double&gt; on a
        /// FloatSetting throws InvalidCastException instead of converting.
        /// </summary>
        public abstract T GetValue<T>();
        public abstract void SetValue<K>(K value);
    };

    [System.Serializable]
    public class FloatSetting : BaseSetting
    {
        [SerializeField]
        public float value;
        [SerializeField]
        public float defaultValue;
        
        public override void ResetToDefault()
        {
            value = defaultValue;
        }

        public override T GetValue<T>()
        {
            return (T)(object)value;
        }

        public override void SetValue<T>(T value)
        {
            // A boxed int does not unbox to float, so SetValue(1) throws here while SetValue(1f)
            // works.
            this.value = (float)(object)value;
        }

        public override JSONNode Serialize()
        {
            JSONObject json = new ();
            json["type"] = GetSettingType();
            json["value"] = value;
            return json;
        }

        public override void Deserialize(JSONNode node)
        {
            value = node["value"].AsFloat;
        }

        public override string GetSettingType()
        {
            return "float";
        }
    }

    [System.Serializable]
    public class IntSetting : BaseSetting
    {
        [SerializeField]
        public int value;

        [SerializeField]
        public int defaultValue;
        public override void ResetToDefault()
        {
            value = defaultValue;
        }

        public override T GetValue<T>()
        {
            return (T)(object)value;
        }

        public override void SetValue<T>(T value)
        {
            this.value = (int)(object)value;
        }

        public override JSONNode Serialize()
        {
            JSONObject json = new ();
            json["type"] = GetSettingType();
            json["value"] = value;
            return json;
        }

        public override void Deserialize(JSONNode node)
        {
            value = node["value"].AsInt;
        }

        public override string GetSettingType()
        {
            return "int";
        }
    }

    [System.Serializable]
    public class LongSetting : BaseSetting
    {
        [SerializeField]
        public long value;
        [SerializeField]
        public long defaultValue;

        public override void ResetToDefault()
        {
            value = defaultValue;
        }
        
        public override T GetValue<T>()
        {
            return (T)(object)value;
        }

        public override void SetValue<T>(T value)
        {
            this.value = (long)(object)value;
        }

        private string ReadableTime => GetReadableTime();

        /// <summary>
        /// Treats the stored value as Unix seconds and formats it in local time. Values of zero or
        /// below, such as the -1 default of LAST_TIME_PLAYED, give "Not set".
        /// </summary>
        private string GetReadableTime()
        {
            if (value <= 0)
            {
                return "Not set";
            }
            
            // FromUnixTimeSeconds throws for seconds outside the range DateTimeOffset can hold,
            // and the catch turns that into a message.
            try 
            {
                // Convert Unix timestamp to DateTime
                System.DateTimeOffset dateTimeOffset = System.DateTimeOffset.FromUnixTimeSeconds(value).ToLocalTime();
                return dateTimeOffset.ToString("yyyy-MM-dd HH:mm:ss");
            }
            catch
            {
                return "Invalid timestamp";
            }
        }

        public override JSONNode Serialize()
        {
            JSONObject json = new();
            json["type"] = GetSettingType();
            // Written as a digit string, which Deserialize reads back with long.TryParse.
            json["value"] = value.ToString();
            return json;
        }

        public override void Deserialize(JSONNode node)
        {
            // A missing or non-numeric value, for example "abc", logs a warning and leaves 0
            // rather than defaultValue.
            if (long.TryParse(node["value"], out long res))
            {
                value = res;
            }
            else
            {
                Debug.LogWarning($"Failed to parse long from: {node["value"]}");
                value = 0;
            }
        }
        public override string GetSettingType()
        {
            return "long";
        }
    }

    [System.Serializable]
    public class StringSetting : BaseSetting
    {
        [SerializeField]
        public string value;
        [SerializeField]
        public string defaultValue;

        
        public override void ResetToDefault()
        {
            value = defaultValue;
        }

        public override T GetValue<T>()
        {
            return (T)(object)value;
        }

        public override void SetValue<T>(T value)
        {
            this.value = (string)(object)value;
        }

        public override JSONNode Serialize()
        {
            JSONObject json = new ();
            json["type"] = GetSettingType();
            json["value"] = value;
            return json;
        }

        public override void Deserialize(JSONNode node)
        {
            // Value gives the node's text, so a stored number is read back as its string form.
            value = node["value"].Value;
        }

        public override string GetSettingType()
        {
            return "string";
        }
    }
}

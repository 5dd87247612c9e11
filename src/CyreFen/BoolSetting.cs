/*
 * Holds one boolean setting with a reset default, and reads and writes it as a JSON object whose
 * "type" is "bool" and whose "value" is the flag.
 */
using SimpleJSON;
using UnityEngine;

namespace CyreFen
{
  /// <summary>
  /// A setting that stores a single boolean value.
  /// </summary>
  [System.Serializable]
  public class BoolSetting : BaseSetting
  {
    [SerializeField] public bool value;
    [SerializeField] public bool defaultValue;

    public override void ResetToDefault()
    {
      value = defaultValue;
    }

    public override T GetValue<T>()
    {
      // Boxing through object lets the generic cast compile; asking for any T other than bool
      // throws InvalidCastException.
      return (T)(object)value;
    }

    public override void SetValue<T>(T value)
    {
      this.value = (bool)(object)value;
    }

    public override JSONNode Serialize()
    {
      JSONObject json = new JSONObject();
      json["type"] = GetSettingType();
      json["value"] = value;
      return json;
    }

    public override void Deserialize(JSONNode node)
    {
      value = node["value"].AsBool;
    }

    public override string GetSettingType()
    {
      return "bool";
    }
  }
}

/*
 * Keeps a JSON setting both as text and as a parsed node, re-parsing whenever the text is set
 * through SetValue so the two agree; Serialize writes the parsed node, while ResetToDefault and
 * Deserialize fill both forms.
 */
using SimpleJSON;
using UnityEngine;

namespace CyreFen
{
  /// <summary>
  /// A setting that stores an arbitrary JSON value as a string.
  /// </summary>
  [System.Serializable]
  public class CustomSetting : BaseSetting
  {
    [SerializeField] public string value;
    [SerializeField] public string defaultValue;

    private JSONNode valueNode;

    public override void ResetToDefault()
    {
      if (string.IsNullOrEmpty(defaultValue))
      {
        // A null or empty default is replaced by "{}", so a reset yields an empty JSON object.
        defaultValue = "{}";
      }
      valueNode = JSON.Parse(defaultValue);
      value = valueNode.ToString();
    }

    public override T GetValue<T>()
    {
      if (typeof(T) == typeof(string))
      {
        return (T)(object)value;
      }
      throw new System.InvalidCastException("CustomSetting only supports GetValue<string>()");
    }

    public override void SetValue<T>(T value)
    {
      if (typeof(T) == typeof(string))
      {
        this.value = value as string;
        valueNode = JSON.Parse(this.value);
        return;
      }
      throw new System.InvalidCastException("CustomSetting only supports SetValue<string>()");
    }

    public override JSONNode Serialize()
    {
      JSONObject json = new JSONObject();
      json["type"] = GetSettingType();
      json["value"] = valueNode;
      return json;
    }

    public override void Deserialize(JSONNode node)
    {
      valueNode = node["value"];
      value = valueNode.ToString();
      // The text form is rebuilt from the loaded node, and the first load becomes the default when
      // none was set, so a later reset returns to it.
      if (string.IsNullOrEmpty(defaultValue))
      {
        defaultValue = value;
      }
    }

    public override string GetSettingType()
    {
      return "custom";
    }
  }
}

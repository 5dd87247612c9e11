using AK.Wwise;
using SimpleJSON;
using UnityEngine;

namespace CyreFen
{

  /// <summary>
  /// Contains data for a brush including settings for visuals & audio.
  /// </summary>
  [CreateAssetMenu(fileName = "BrushData", menuName = "CyreFen/Scenario Data/Brush Data")]
  public class BrushData : ScriptableObject, ISaveableJSON
  {
    [Header("Settings")]
    [SerializeField] private string id;
    [SerializeField] private string name;
    [SerializeField] private bool owned;

    [Header("Visuals")]
    [SerializeField] private float size;
    [SerializeField] private Texture2D brushTexture;

    [Header("Audio")]
    [SerializeField] private SFXData sfxData;

    [Header("Prefab Reference")]
    [SerializeField] private GameObject prefab;

    public bool Owned => owned;
    public float Size => size;
    public Texture2D BrushTexture => brushTexture;

    public GameObject Prefab => prefab;

    /// <summary>
    /// Brushes with the same id share one save key.
    /// </summary>
    public string SaveKey => "brush_" + id;

    /// <summary>
    /// SFX data for the brush.
    /// </summary>
    [System.Serializable] public struct SFXData
    {
      public AK.Wwise.Event startPaintingEvent;
      public AK.Wwise.Event endPaintingEvent;
      public RTPC paintingVelocityRTPC;
      public RTPC paintingAccelerationRTPC;
      public AK.Wwise.Event pickUpEvent;
      public AK.Wwise.Event putDownEvent;
      public AK.Wwise.Event appearEvent;
      public AK.Wwise.Event disappearEvent;
    }

    /// <summary>
    /// Plays the SFX for the brush when painting starts.
    /// </summary>
    public void PlayPaintingSFX()
    {
      // Throws if either event is unassigned, because this call does not check for null.
      GameManager.Instance.AudioManager.PlayBrushSFX(sfxData.startPaintingEvent.Id, sfxData.endPaintingEvent.Id);
    }

    /// <summary>
    /// Stops the SFX for the brush when painting ends.
    /// </summary>
    public void StopPaintingSFX()
    {
      GameManager.Instance.AudioManager.StopBrushSFX();
    }

    /// <summary>
    /// Sets the RTPC for the brush SFX based on the velocity of the brush.
    /// </summary>
    /// <param name="velocity"></param>
    public void SetPaintingVelocityParameter(float velocity)
    {
      GameManager.Instance.AudioManager.SetBrushSFXParameter(sfxData.paintingVelocityRTPC.Id, velocity);
    }

    /// <summary>
    /// Sets the RTPC for the brush SFX based on the acceleration of the brush.
    /// </summary>
    /// <param name="acceleration"></param>
    public void SetPaintingAccelerationParameter(float acceleration)
    {
      GameManager.Instance.AudioManager.SetBrushSFXParameter(sfxData.paintingAccelerationRTPC.Id, acceleration);
    }

    /// <summary>
    /// Plays the SFX for the brush when it appears.
    /// </summary>
    public void PlayAppearSFX()
    {
      if (GameManager.Instance.AudioManager != null)
      {
        GameManager.Instance.AudioManager.PlaySFX(sfxData.appearEvent.Id);
      }
    }

    /// <summary>
    /// Plays the SFX for the brush when it disappears.
    /// </summary>
    public void PlayDisappearSFX()
    {
      if (GameManager.Instance.AudioManager != null)
      {
        GameManager.Instance.AudioManager.PlaySFX(sfxData.disappearEvent.Id);
      }
    }

    /// <summary>
    /// Plays the SFX for the brush when it's picked up.
    /// </summary>
    public void PlayPickUpSFX()
    {
      if (GameManager.Instance.AudioManager != null)
      {
        GameManager.Instance.AudioManager.PlaySFX(sfxData.pickUpEvent.Id);
      }
    }

    /// <summary>
    /// Plays the SFX for the brush when it's put down.
    /// </summary>
    public void PlayPutDownSFX()
    {
      if (GameManager.Instance.AudioManager != null)
      {
        GameManager.Instance.AudioManager.PlaySFX(sfxData.putDownEvent.Id);
      }
    }

    /// <summary>
    /// Updates the in-memory flag first, then records this brush in the active save game.
    /// </summary>
    public void SetOwned(bool owned)
    {
      this.owned = owned;
      GameManager.Instance.ActiveSaveGame.SetBrush(this, true);
    }

    private void GainThisBrush()
    {
      SetOwned(true);
    }
    private void LetGoOfThisBrush()
    {
      SetOwned(false);
    }

    public JSONNode SaveToJSON()
    {
      JSONObject json = new JSONObject();
      json["id"] = id;
      // Only the id and ownership are saved; the visual and audio fields come from the asset.
      json["owned"] = owned;

      return json;
    }

    public void LoadFromJSON(JSONNode node)
    {
      if (node == null)
        return;
      // Overwrites the asset's id with the saved one, which changes SaveKey.
      id = node["id"];
      owned = node["owned"];
    }

    public JSONObject DefaultJSON()
    {
      JSONObject json = new JSONObject();
      json["id"] = id;
      // A brush is owned by default, whatever the asset's owned field says.
      json["owned"] = true;

      return json;
    }
  }
}

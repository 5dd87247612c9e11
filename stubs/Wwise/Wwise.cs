// Stand-in for Wwise (AK.Wwise, AkUnitySoundEngine, AkAudioListener): a plain sound engine that prints each call. Not the real library.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace AK.Wwise
{
    [Serializable]
    public abstract class BaseType
    {
        [SerializeField] internal string name;

        public virtual uint Id => StandIn.Wwise.ShortId(name);
    }

    [Serializable]
    public class Event : BaseType
    {
    }

    [Serializable]
    public class RTPC : BaseType
    {
    }
}

/// <summary>
/// Only AK_Success exists here; the real AKRESULT has many failure codes, and no call in this stub
/// returns one.
/// </summary>
public enum AKRESULT
{
    AK_Success = 1
}

public class AkAudioListener : MonoBehaviour
{
}

public static class AkUnitySoundEngine
{
    private static uint s_PlayingId;

    /// <summary>
    /// Nothing is loaded: the bank id is the hash of the name and the result is always success,
    /// where the real engine reads the bank and can fail.
    /// </summary>
    public static AKRESULT LoadBank(string in_pszString, out uint out_bankID)
    {
        out_bankID = StandIn.Wwise.ShortId(in_pszString);
        StandIn.Wwise.Print($"LoadBank {in_pszString}");
        return AKRESULT.AK_Success;
    }

    public static uint PostEvent(string in_pszEventName, GameObject in_gameObjectID)
    {
        return PostEvent(StandIn.Wwise.ShortId(in_pszEventName), in_gameObjectID);
    }

    public static uint PostEvent(uint in_eventID, GameObject in_gameObjectID)
    {
        StandIn.Wwise.Print($"PostEvent {StandIn.Wwise.NameOf(in_eventID)}" + StandIn.Wwise.On(in_gameObjectID));
        // Playing ids count up from 1 with each post and 0 comes only for event id 0, where the
        // real engine gives 0 whenever the event cannot be posted.
        return in_eventID == 0 ? 0 : ++s_PlayingId;
    }

    public static AKRESULT SetRTPCValue(string in_pszRtpcName, float in_value, GameObject in_gameObjectID)
    {
        return StandIn.Wwise.SetRTPC(StandIn.Wwise.ShortId(in_pszRtpcName), in_value, StandIn.Wwise.On(in_gameObjectID));
    }

    public static AKRESULT SetRTPCValue(uint in_rtpcID, float in_value)
    {
        return StandIn.Wwise.SetRTPC(in_rtpcID, in_value, "");
    }

    public static AKRESULT SetSwitch(string in_pszSwitchGroup, string in_pszSwitchState, GameObject in_gameObjectID)
    {
        StandIn.Wwise.Print($"SetSwitch {in_pszSwitchGroup} = {in_pszSwitchState}" + StandIn.Wwise.On(in_gameObjectID));
        return AKRESULT.AK_Success;
    }
}

namespace StandIn
{
    public static class Wwise
    {
        private static readonly Dictionary<uint, string> s_Names = new Dictionary<uint, string>();
        private static readonly Dictionary<uint, float> s_RTPCs = new Dictionary<uint, float>();

        static Wwise()
        {
            Player.Resetting += s_RTPCs.Clear;
        }

        public static AK.Wwise.Event Event(string name) => new AK.Wwise.Event { name = name };

        public static AK.Wwise.RTPC RTPC(string name) => new AK.Wwise.RTPC { name = name };

        // The last value set for the RTPC of that name, on any game object; null when never set.
        public static float? GetRTPC(string name) => s_RTPCs.TryGetValue(ShortId(name), out float value) ? value : null;

        // A stable id from the name (FNV-1, 32 bits, of the lower-case name); 0 for no name.
        internal static uint ShortId(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return 0;
            }
            uint hash = 2166136261;
            foreach (byte b in Encoding.UTF8.GetBytes(name.ToLowerInvariant()))
            {
                hash = (hash * 16777619) ^ b;
            }
            s_Names[hash] = name;
            return hash;
        }

        internal static string NameOf(uint id) => s_Names.TryGetValue(id, out string name) ? name : id.ToString(CultureInfo.InvariantCulture);

        internal static string On(GameObject gameObject) => gameObject != null ? " on " + gameObject.name : "";

        internal static AKRESULT SetRTPC(uint id, float value, string on)
        {
            s_RTPCs[id] = value;
            Print($"SetRTPCValue {NameOf(id)} = {value.ToString(CultureInfo.InvariantCulture)}{on}");
            return AKRESULT.AK_Success;
        }

        internal static void Print(string line)
        {
            Console.WriteLine("[Wwise] " + line);
        }
    }
}

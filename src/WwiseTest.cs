/*
 * Loads a sound bank at start and exposes public methods. Each one either posts a sound event,
 * sets the SWI_Test switch to one of three values, or sets RTPC_Test to 0, 50 or 100, always on
 * this GameObject.
 */
using UnityEngine;

public class WwiseTest : MonoBehaviour
{
    [SerializeField] public AK.Wwise.Event testEvent;

    public void Start()
    {
        // The bank ID output is discarded. The events below need this bank loaded before they can
        // play.
        AkUnitySoundEngine.LoadBank("RosaTest.bnk", out uint bankID);
    }

    #region Unit Tests

    public void PlayOneShot()
    {
        // Posts by the serialized event's ID, whereas the other methods pass event names as
        // strings.
        AkUnitySoundEngine.PostEvent(testEvent.Id, gameObject);
    }

    public void PlayLoop()
    {
        // Starting and stopping the loop are separate events, posted to the same GameObject.
        AkUnitySoundEngine.PostEvent("PLAY_TestNoise_lp", gameObject);
    }

    public void StopLoop()
    {
        AkUnitySoundEngine.PostEvent("PLAY_TestNoise_lp_STOP", gameObject);
    }

    public void PlaySwitch()
    {
        AkUnitySoundEngine.PostEvent("Play_TestSwitch", gameObject);
    }

    public void SwitchTo01()
    {
        // Switch values are set per GameObject, so events posted on this object afterwards use the
        // chosen value.
        AkUnitySoundEngine.SetSwitch("SWI_Test", "Switch_01", gameObject);
    }

    public void SwitchTo02()
    {
        AkUnitySoundEngine.SetSwitch("SWI_Test", "Switch_02", gameObject);
    }

    public void SwitchTo03()
    {
        AkUnitySoundEngine.SetSwitch("SWI_Test", "Switch_03", gameObject);
    }

    public void SetRTPCTo0()
    {
        AkUnitySoundEngine.SetRTPCValue("RTPC_Test", 0f, gameObject);
    }

    public void SetRTPCTo50()
    {
        AkUnitySoundEngine.SetRTPCValue("RTPC_Test", 50f, gameObject);
    }

    public void SetRTPCTo100()
    {
        AkUnitySoundEngine.SetRTPCValue("RTPC_Test", 100f, gameObject);
    }

    #endregion
}

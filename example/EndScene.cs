using CyreFen;
using Prirevio.UIUtilities;
using TMPro;
using UnityEngine;
using static Example.Build;

namespace Example
{
    // The end scene: its SceneRoot, the end panel's text and join button, and the survey, restart and close buttons.
    internal static class EndScene
    {
        internal static void Build()
        {
            new GameObject("SceneRoot").AddComponent<SceneRoot>();
            Canvas canvas = Canvas("EndCanvas", 0);
            EndGameUIPanel panel = Ui<EndGameUIPanel>("EndPanel", canvas.transform);
            TextMeshProUGUI text = Text("EndText", panel.transform);
            Pressable join = Button("JoinButton", panel.transform, null);
            SetSignUpClickedSaveData signUp = join.gameObject.AddComponent<SetSignUpClickedSaveData>();
            StandIn.Persistent.Bind(join.ReleaseEvent, _ => signUp.OnClick());
            Set(panel, "m_EndGameText", text);
            Set(panel, "m_JoinButtonObject", join.gameObject);
            Set(panel, "m_SignUpText", "Thank you for walking with us. Join the fellowship to keep your stones.");
            Set(panel, "m_AlreadySignedUpText", "Thank you for walking with us.");
            OpenURLFeedbackSurvey survey = Button("SurveyButton", canvas.transform, null).gameObject.AddComponent<OpenURLFeedbackSurvey>();
            Set(survey, "url", "https://survey.cyrefen.example/feedback?version=");
            StandIn.Persistent.Bind(survey.GetComponent<Pressable>().ReleaseEvent, _ => survey.Open());
            RestartGame restart = Button("RestartButton", canvas.transform, null).gameObject.AddComponent<RestartGame>();
            StandIn.Persistent.Bind(restart.GetComponent<Pressable>().ReleaseEvent, _ => restart.Restart());
            CloseApplication close = Button("QuitButton", canvas.transform, null).gameObject.AddComponent<CloseApplication>();
            StandIn.Persistent.Bind(close.GetComponent<Pressable>().ReleaseEvent, _ => close.Close());
        }
    }
}

/*
 * Runs the startup login flow. It decides between offline play, online login, or letting the
 * player choose, and on online play walks an anonymous Firebase login, then save validation or
 * sign-up. Start shows the panel instantly, then picks the mode from GameSettings, forcing offline
 * when the device reports no internet. The online path runs CheckSignupAndValidate, which either
 * hands off to GameManager.OnDoneLoggingIn or reveals the sign-up panel. Sign-up chains
 * CheckGroupId, CheckGroupSize and CheckUniqueUsername, each starting the next from its callback,
 * and any failure goes through SignUpFailed, which unlocks the inputs for another try.
 */
using System.Collections;
using TMPro;
using UnityEngine;

namespace CyreFen
{
    public class LoginUIPanel : FullScreenUIPanel
    {
        [Header("Reference to on-/offline play panel")]
        [SerializeField] private GameObject m_OfflinePlayPanel;

        [Header("Reference to sign up panel")]
        [SerializeField] private GameObject m_SignUpPanel;
        [SerializeField] private TMP_InputField m_PlayerNameInputField;
        [SerializeField] private TMP_InputField m_GroupIdInputField;
        [SerializeField] private Prirevio.UIUtilities.Pressable m_ContinueSignUpButton;
        [SerializeField] private TextMeshProUGUI m_ErrorText;
        [SerializeField] private TextMeshProUGUI m_LoadingText;
        [SerializeField] private GameObject m_BackButton;
        /// <summary>
        /// Starts as the GameSettings value but may be downgraded to Offline in Start. It also
        /// decides whether the sign-up Back button appears.
        /// </summary>
        private GameSettings.PlayMode m_AllowedPlayMode;

        protected override IEnumerator Start()
        {
            // Called before base.Start, so the panel is cleared and shown instantly while the base
            // coroutine is still waiting for the GameManager.
            Show(true, true);

            yield return base.Start();

            m_AllowedPlayMode = GameSettings.Instance.AllowedPlayMode;

            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                // Example: settings allow All but the device is offline, so the player goes
                // straight to offline play without seeing the choice.
                m_AllowedPlayMode = GameSettings.PlayMode.Offline;
            }

            switch (m_AllowedPlayMode)
            {
                case GameSettings.PlayMode.Offline:
                    {
                        Debug.Log("Playing offline");
                        OnOfflinePlayButtonClicked();
                        break;
                    }

                case GameSettings.PlayMode.Online:
                    {

                        Debug.Log("Playing online");

                        // Started on the GameManager rather than this panel, so the coroutine
                        // keeps running after Hide deactivates this object.
                        GameManager.Instance.StartCoroutine(CheckSignupAndValidate());
                        break;
                    }

                case GameSettings.PlayMode.All:
                    {
                        Debug.Log("Player decides play mode");

                        // Only this mode shows the choice, whose buttons call
                        // OnOfflinePlayButtonClicked or OnOnlinePlayButtonClicked.
                        m_OfflinePlayPanel.SetActive(true);
                        break;
                    }
            }
        }

        public override void Show(bool skipAnimation = false, bool skipAudio = false)
        {
            // Resets the sub-panels, texts and continue button so a panel shown again starts from
            // a blank login state.
            m_SignUpPanel.SetActive(false);
            m_OfflinePlayPanel.SetActive(false);
            m_ContinueSignUpButton.enabled = true;

            m_ErrorText.text = "";
            m_LoadingText.text = "";
            m_PlayerNameInputField.text = "";
            m_GroupIdInputField.text = "";

            base.Show(skipAnimation, skipAudio);
        }

        public void OnOfflinePlayButtonClicked()
        {
            Debug.Log("[LoginUIPanel] Offline play button clicked");

            // Guest save game
            if (GameManager.Instance.ActiveSaveGame.StoneImgId < 0)
            {
                // The int overload excludes the upper bound, so with 5 images the id is 0 to 4.
                int randomStoneImg = Random.Range(0, GameSettings.Instance.AllStoneImages.Count);
                GameManager.Instance.ActiveSaveGame.StoneImgId = randomStoneImg;
                GameManager.Instance.ActiveSaveGame.Save(true);
            }

            GameManager.Instance.SetPlayMode(GameSettings.PlayMode.Offline);
            GameManager.Instance.OnDoneLoggingIn();
            Hide();
        }

        public void OnOnlinePlayButtonClicked()
        {
            Debug.Log("[LoginUIPanel] Online play button clicked");

            // Hides the choice while connecting. If login then fails, the callback falls back to
            // offline play.
            m_OfflinePlayPanel.SetActive(false);
            m_LoadingText.text = "Connecting to online services...";

            GameManager.Instance.SetPlayMode(GameSettings.PlayMode.Online);
            GameManager.Instance.StartCoroutine(CheckSignupAndValidate());

        }

        public void OnBackButtonClicked()
        {
            // Returns from sign-up to the mode choice, which only exists when the allowed mode is
            // All.
            m_SignUpPanel.SetActive(false);
            m_OfflinePlayPanel.SetActive(true);
        }

        public void OnContinueSignUpButtonClicked()
        {
            // Inputs and the continue button stay locked for the whole check chain; only
            // SignUpFailed unlocks them again.
            m_PlayerNameInputField.interactable = false;
            m_GroupIdInputField.interactable = false;
            m_ContinueSignUpButton.enabled = false;
            m_LoadingText.text = "Checking data...";

            StartCoroutine(CheckGroupId());
        }

        private IEnumerator CheckSignupAndValidate()
        {
            Debug.Log("[LoginUIPanel] CheckSignupAndValidate started");
            
            // check if anonymous login exist and is signed up
            bool isSignedUp = GameManager.Instance.ActiveSaveGame.PlayerIsSignedUp();
            Debug.Log($"[LoginUIPanel] Player is signed up: {isSignedUp}");
            
            if (isSignedUp == false)
            {
                // make sure to sign out other accounts else you will keep a signedIn user even though the save-data has not arrived yet in the database
                GameManager.Instance.FirebaseManager.SignOut();
            }

            // anonymous login
            Debug.Log("[LoginUIPanel] Starting anonymous login...");
            m_LoadingText.text = "Logging in...";
            // When the login fails, the callback hides the panel and goes offline, and the
            // coroutine ends there instead of going on to the sign-up or validation step below.
            bool loginFailed = false;
            yield return GameManager.Instance.FirebaseManager.AnonymousLogin(
                (guestId) =>
                {
                    Debug.Log($"[LoginUIPanel] Anonymous login callback received. GuestId: {(string.IsNullOrEmpty(guestId) ? "NULL/EMPTY" : guestId)}");
                    if(string.IsNullOrEmpty(guestId))
                    {
                        Debug.LogError("[LoginUIPanel] Anonymous login failed, cannot validate save data. Playing offline anyways.");
                        m_LoadingText.text = "Connection failed - playing offline";
                        m_ErrorText.text = "Could not connect to online services. Playing offline mode.";
                        // Clear the Online mode that was set
                        GameManager.Instance.SetPlayMode(GameSettings.PlayMode.Offline);
                        // Go straight to game - OnDoneLoggingIn handles offline mode properly
                        GameManager.Instance.OnDoneLoggingIn();
                        Hide();
                        loginFailed = true;
                        // This return only leaves the callback; the loginFailed flag is what stops
                        // the coroutine.
                        return;
                    }
                    else
                    {
                        Debug.Log($"[LoginUIPanel] Anonymous login successful, using user id: {guestId}");
                        m_LoadingText.text = "Connected!";

                        GameManager.Instance.ActiveSaveGame.PlayerId = guestId;
                    }
                }
            );
            if (loginFailed)
                yield break;

            // Maybe already been signed up but just did not find the user in the database with the 'Anonymous login' id
            if (isSignedUp == false)
            {
                Debug.Log("Player is not signed up, showing sign up panel");
                m_SignUpPanel.SetActive(true);
                // Back is offered only in All mode, because it returns to the offline/online
                // choice that no other mode shows.
                m_BackButton.SetActive(m_AllowedPlayMode == GameSettings.PlayMode.All);
            }
            else
            {
                Debug.Log("Waiting for Firebase validation");

                // validate data for returning player
                yield return GameManager.Instance.FirebaseManager.ValidateSaveData(
                    (isValid) =>
                    {
                        if(isValid)
                        {
                            Debug.Log("Firebase validation complete");

                            GameManager.Instance.OnDoneLoggingIn();
                            Hide();
                        }
                        else
                        {
                            // A returning player whose data fails validation is sent to sign-up
                            // again instead of being logged in.
                            Debug.Log("Firebase validation failed, sign up again. Showing sign up panel");
                            m_SignUpPanel.SetActive(true);
                            m_BackButton.SetActive(m_AllowedPlayMode == GameSettings.PlayMode.All);
                        }
                    }
                );
            }
        }

        private IEnumerator CheckGroupId()
        {
            // Each check reads the field text when it runs. The inputs are locked, so the text
            // stays the same across the chain.
            yield return GameManager.Instance.FirebaseManager.CheckGroupIdExists(m_GroupIdInputField.text,
            (isValid) =>
                {
                    if(isValid)
                    {
                        // The next step is started on this panel, not the GameManager, so it stops
                        // if this panel's object is deactivated.
                        StartCoroutine(CheckGroupSize());
                    }
                    else
                    {
                        SignUpFailed("Fellowship code is not valid. Please try again.");
                    }
                }
            );
        }

        private IEnumerator CheckGroupSize()
        {
            yield return GameManager.Instance.FirebaseManager.CheckGroupIsntFull(m_GroupIdInputField.text,
            (isValid) =>
                {
                    if(isValid)
                    {
                        StartCoroutine(CheckUniqueUsername());
                    }
                    else
                    {
                        SignUpFailed("Fellowship is full. Please try another one.");
                    }
                }
            );
        }

        private IEnumerator CheckUniqueUsername()
        {
            // Unlike the other steps, this one reads a captured flag after the yield. If the
            // callback has not run by then, the flag stays false and the name is reported as
            // taken.
            bool usernameIsUnique = false;
            yield return GameManager.Instance.FirebaseManager.CheckUsernameIsUnique(m_PlayerNameInputField.text,
            (isValid) =>
                {
                    usernameIsUnique = isValid;
                }
            );

            if(usernameIsUnique)
            {
                // FinishSignup saves player data to Firebase, then reports the result
                yield return GameManager.Instance.FirebaseManager.FinishSignup(m_PlayerNameInputField.text, m_GroupIdInputField.text,
                (isValid) =>
                    {
                        if(isValid)
                        {
                            // Success ends the flow like the returning-player path:
                            // OnDoneLoggingIn, then Hide.
                            GameManager.Instance.OnDoneLoggingIn();
                            Hide();
                        }
                        else
                        {
                            SignUpFailed("Signing up failed. Please try again.");
                        }
                    }
                );
            }
            else
            {
                SignUpFailed("Username is already taken. Please try again.");
            }
        }

        private void SignUpFailed(string errorMessage)
        {
            // Clears the progress text and unlocks the inputs, leaving the entered name and code
            // so the player can edit them.
            m_ErrorText.text = errorMessage;
            m_LoadingText.text = "";

            m_PlayerNameInputField.interactable = true;
            m_GroupIdInputField.interactable = true;
            m_ContinueSignUpButton.enabled = true;
        }
    }
}

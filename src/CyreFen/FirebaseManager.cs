/*
 * Links the game's local save to Firebase Realtime Database and anonymous sign-in for an online
 * mode built around groups, where each player has a record at users/{playerId} and a key under
 * groups/{groupId}/playerIds. The async database helpers log failures and return null, default or
 * false instead of throwing. CoroutineWrapper lets coroutines wait on those tasks with a timeout
 * and hands every outcome to a callback. Signup writes both nodes and then runs ValidateSaveData,
 * which checks the user record, checks group membership and loads the other members. A record or
 * membership that proves invalid triggers RemoveUserData, which deletes both nodes and clears the
 * local player and group ids.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Firebase.Auth;
using Firebase.Database;
using UnityEngine;
using Random = UnityEngine.Random;

namespace CyreFen
{
    public class FirebaseManager : MonoBehaviour
    {
        /// <summary>
        /// Both references stay null when Awake fails. The database helpers and the login methods
        /// check for that and log instead of calling through.
        /// </summary>
        private DatabaseReference m_DatabaseReference;
        private FirebaseAuth m_AuthReference;
        
        /// <summary>
        /// Raised only at the very end of a fully successful ValidateSaveData, after its callback
        /// has run.
        /// </summary>
        public Action onFinishValidation;
        /// <summary>
        /// Raised only after UpdateUserData's write reports success.
        /// </summary>
        public Action onUserDataUpdated;

        #region Initialization
        private void Awake()
        {
            try 
            {
                // Persistence is configured before RootReference is taken, because Firebase
                // accepts that setting only before the default database instance is first used.
                FirebaseDatabase.DefaultInstance.SetPersistenceEnabled(GameSettings.Instance.EnableFirebasePersistence);
                m_DatabaseReference = FirebaseDatabase.DefaultInstance.RootReference;
                m_AuthReference = FirebaseAuth.DefaultInstance;
                Debug.Log("Firebase initialized successfully");
            }
            catch (Exception e)
            {
                Debug.LogError("Firebase initialization failed: " + e.Message);
            }
        }
        #endregion

        #region Database Helper Methods
        /// <summary>
        /// Turns any exception from the operation into a logged error and default(T), which for a
        /// snapshot is null. Callers therefore treat null as a failed read.
        /// </summary>
        private async Task<T> ExecuteDatabaseOperation<T>(Func<Task<T>> operation, string operationName)
        {
            try
            {
                return await operation();
            }
            catch (Exception e)
            {
                Debug.LogError($"Error in {operationName}: {e.Message}");
                return default;
            }
        }
        
        /// <summary>
        /// The same pattern for operations without a result: true when the task finishes without
        /// throwing, and false after logging otherwise.
        /// </summary>
        private async Task<bool> ExecuteDatabaseOperationVoid(Func<Task> operation, string operationName)
        {
            try
            {
                await operation();
                return true;
            }
            catch (Exception e)
            {
                Debug.LogError($"Error in {operationName}: {e.Message}");
                return false;
            }
        }
        
        /// <summary>
        /// A null return means either no database reference or a failed read. A path with no data
        /// still yields a snapshot whose raw JSON is null or empty, and callers test the two cases
        /// separately.
        /// </summary>
        private async Task<DataSnapshot> GetDatabaseSnapshot(string path, string operationName)
        {
            if (m_DatabaseReference == null)
            {
                Debug.LogError($"Firebase Database is not initialized. Cannot execute operation: {operationName}");
                return null;
            }
            
            return await ExecuteDatabaseOperation(() => m_DatabaseReference.Child(path).GetValueAsync(), operationName);
        }
        
        /// <summary>
        /// Writes the value as it is, replacing whatever was at the path; FinishSignup uses it to
        /// store true under a group's playerIds.
        /// </summary>
        private async Task<bool> SetDatabaseValue(string path, object value, string operationName)
        {
            if (m_DatabaseReference == null)
            {
                Debug.LogError($"Firebase Database is not initialized. Cannot execute operation: {operationName}");
                return false;
            }
            
            return await ExecuteDatabaseOperationVoid(() => m_DatabaseReference.Child(path).SetValueAsync(value), operationName);
        }
        
        /// <summary>
        /// Serializes with JsonUtility first, so only the fields JsonUtility handles are written.
        /// The JSON replaces the whole node at the path rather than merging into it.
        /// </summary>
        private async Task<bool> SetDatabaseJsonValue(string path, object value, string operationName)
        {
            if (m_DatabaseReference == null)
            {
                Debug.LogError($"Firebase Database is not initialized. Cannot execute operation: {operationName}");
                return false;
            }
            
            return await ExecuteDatabaseOperationVoid(() => m_DatabaseReference.Child(path).SetRawJsonValueAsync(JsonUtility.ToJson(value)), operationName);
        }
        
        private async Task<bool> RemoveDatabaseValue(string path, string operationName)
        {
            if (m_DatabaseReference == null)
            {
                Debug.LogError($"Firebase Database is not initialized. Cannot execute operation: {operationName}");
                return false;
            }
            
            return await ExecuteDatabaseOperationVoid(() => m_DatabaseReference.Child(path).RemoveValueAsync(), operationName);
        }
        #endregion

        #region Coroutine Helpers
        /// <summary>
        /// WaitUntil re-checks every frame against real time, so a changed timeScale does not
        /// stretch the timeout. Each of the three exits calls callback exactly once, with default
        /// on timeout or fault, so variables captured by the callback are assigned before the
        /// calling coroutine resumes.
        /// </summary>
        private IEnumerator CoroutineWrapper<T>(Task<T> task, Action<T> callback, float timeoutSeconds = 10f)
        {
            float startTime = Time.realtimeSinceStartup;
            
            // Wait until the task is complete or we timeout
            yield return new WaitUntil(() => task.IsCompleted || 
                (Time.realtimeSinceStartup - startTime > timeoutSeconds));
            
            // On timeout the task is left running, and whatever it produces later is ignored.
            if (!task.IsCompleted)
            {
                Debug.LogError($"Task timed out after {timeoutSeconds} seconds. This usually means Firebase isn't configured properly for this platform.");
                callback(default);
                yield break;
            }
            
            // Checked before Result, since reading Result on a faulted task throws instead of
            // returning.
            if (task.Exception != null)
            {
                Debug.LogError($"Task failed: {task.Exception.Message}");
                callback(default);
                yield break;
            }
            
            callback(task.Result);
        }
        #endregion

        #region User Data Methods
        
        /// <summary>
        /// Validates user data, removing it from firebase if it's invalid.
        /// Returns false if the user data is invalid.
        /// </summary>
        private bool ValidateAndHandleUserData(FirebaseUserData userData, string playerId)
        {
            // RemoveUserData is async void, so the deletes are only started here and this method
            // returns false without waiting for them.
            if (!IsUserDataValid(userData))
            {
                Debug.LogError($"Player data isn't valid for {playerId}. Data: {JsonUtility.ToJson(userData)}. Removing user from Firebase.");
                RemoveUserData();
                return false;
            }
            
            // The Firebase record wins over the local save: the local group id is overwritten and
            // saved, so the membership check that follows in CheckPlayerDataIsValid looks in the
            // record's group. For example, local 12 and record "34" leave the save at 34.
            if (userData.groupId != GameManager.Instance.ActiveSaveGame.GroupId.ToString())
            {
                Debug.LogWarning($"Local saved group ({GameManager.Instance.ActiveSaveGame.GroupId}) did not match Firebase group ({userData.groupId}), setting local group to Firebase group");
                GameManager.Instance.ActiveSaveGame.GroupId = int.Parse(userData.groupId);
                GameManager.Instance.ActiveSaveGame.Save(true);
            }
            
            return true;
        }
        
        public IEnumerator FinishSignup(string playerName, string groupId, Action<bool> callback)
        {
            // Needs a player id already in the save. An empty one means sign-in gave no user, so
            // nothing is written.
            if (string.IsNullOrEmpty(GameManager.Instance.ActiveSaveGame.PlayerId))
            {
                Debug.LogError("Anonymous login failed, cannot finish signup.");
                callback?.Invoke(false);
                yield break;
            }
            
            // The int overload of Random.Range excludes its upper bound, so with 5 stone images
            // the id is 0 to 4.
            int randomStoneImgId = Random.Range(0, GameSettings.Instance.AllStoneImages.Count);
            
            // Update local save data
            GameManager.Instance.ActiveSaveGame.StoneImgId = randomStoneImgId;
            GameManager.Instance.ActiveSaveGame.PlayerName = playerName;
            GameManager.Instance.ActiveSaveGame.GroupId = int.Parse(groupId);
            // The local save is written before any database call, so these values persist even if
            // the online steps below fail.
            GameManager.Instance.ActiveSaveGame.Save(true);
            
            // Create user entry in the group first
            SetDatabaseValue($"groups/{groupId}/playerIds/{GameManager.Instance.ActiveSaveGame.PlayerId}", true, "Add player to group");
            
            // Then create the user data
            FirebaseUserData userData = new FirebaseUserData
            {
                playerName = playerName,
                groupId = groupId,
                lastTimePlayed = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
                lastScenarioId = GameManager.Instance.ActiveSaveGame.LastScenarioId,
                stoneImgId = GameManager.Instance.ActiveSaveGame.StoneImgId
            };
            // Neither this write nor the group write above is awaited, and their results are not
            // checked here; success is decided by reading the data back in ValidateSaveData.
            SetDatabaseJsonValue($"users/{GameManager.Instance.ActiveSaveGame.PlayerId}", userData, "Create user data");
            
            // Validate the data was properly saved
            yield return StartCoroutine(ValidateSaveData(isValid => {
                // isValid is false if the record, the membership or the other players could not be
                // read or validated.
                if (!isValid)
                {
                    Debug.LogError("Failed to finish signup.");
                    callback?.Invoke(false);
                    return;
                }
                callback?.Invoke(true);
            }));
        }

        /// <summary>
        /// The ids are read before the first await, so the nodes removed belong to the player
        /// current at the call.
        /// </summary>
        public async void RemoveUserData()
        {
            string playerId = GameManager.Instance.ActiveSaveGame.PlayerId;
            string groupId = GameManager.Instance.ActiveSaveGame.GroupId.ToString();
            
            // Remove from both user database and group in parallel
            await Task.WhenAll(
                RemoveDatabaseValue($"users/{playerId}", "Remove user data"),
                RemoveDatabaseValue($"groups/{groupId}/playerIds/{playerId}", "Remove user from group")
            );
            
            // RemoveDatabaseValue returns false instead of throwing, so WhenAll completes and this
            // reset runs even when a delete failed. An empty player id makes FinishSignup and
            // ValidateSaveData report failure until a player id is set again.
            GameManager.Instance.ActiveSaveGame.PlayerId = "";
            GameManager.Instance.ActiveSaveGame.GroupId = 0;
            GameManager.Instance.ActiveSaveGame.Save(true);
        }

        /// <summary>
        /// Overwrites users/{playerId} with a record rebuilt from the local save and stamped with
        /// the current Unix time in seconds; the group's playerIds are not touched. Offline mode
        /// and a missing player id return without writing.
        /// </summary>
        public async Task UpdateUserData()
        {
            if (GameManager.Instance.PlayMode == GameSettings.PlayMode.Offline) return;
            
            string playerId = GameManager.Instance.ActiveSaveGame.PlayerId;
            if (string.IsNullOrEmpty(playerId))
            {
                Debug.LogError("Player id is null or empty");
                return;
            }
            
            FirebaseUserData userData = new FirebaseUserData
            {
                playerName = GameManager.Instance.ActiveSaveGame.PlayerName,
                groupId = GameManager.Instance.ActiveSaveGame.GroupId.ToString(),
                lastTimePlayed = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
                lastScenarioId = GameManager.Instance.ActiveSaveGame.LastScenarioId,
                stoneImgId = GameManager.Instance.ActiveSaveGame.StoneImgId
            };
            
            // Applies the same rules used when reading records, so a record that would later be
            // rejected is not written.
            if (!IsUserDataValid(userData))
            {
                Debug.LogError("User data is not valid, not updating user data");
                return;
            }
            
            // Fires only when the write succeeded.
            if (await SetDatabaseJsonValue($"users/{playerId}", userData, "Update user data"))
                onUserDataUpdated?.Invoke();
        }
        #endregion

        #region Login Methods
        /// <summary>
        /// Signs out of Firebase Auth only; the local save keeps its player id.
        /// </summary>
        public void SignOut()
        {
            if (m_AuthReference != null)
            {
                m_AuthReference.SignOut();
            }
        }

        /// <summary>
        /// Reports a user id or null through callback. An existing signed-in user is reused without
        /// a new sign-in; otherwise an anonymous sign-in runs under the wrapper's 10-second
        /// timeout.
        /// </summary>
        public IEnumerator AnonymousLogin(Action<string> callback)
        {
            if (m_AuthReference == null)
            {
                Debug.LogError("Firebase Auth is not initialized. Cannot perform anonymous login.");
                callback?.Invoke(null);
                yield break;
            }
            
            // already logged in
            if (m_AuthReference.CurrentUser != null)
            {
                Debug.Log($"Anonymous login already done, using existing user {m_AuthReference.CurrentUser.UserId}");
                callback?.Invoke(m_AuthReference.CurrentUser.UserId);
                yield break;
            }
            
            // anonymous login
            yield return AnonymousLoginCoroutine(guestId => {
                // Empty ids are turned into null, so callers need to test only one failure value.
                if (string.IsNullOrEmpty(guestId))
                {
                    Debug.LogError("Anonymous login failed, cannot validate save data.");
                    callback?.Invoke(null);
                    return;
                }
                
                callback?.Invoke(guestId);
            });
        }
        
        private IEnumerator AnonymousLoginCoroutine(Action<string> callback)
        {
            // The sign-in task starts here, before the coroutine begins waiting on it.
            var task = AnonymousLoginAsync();
            
            yield return CoroutineWrapper(task, userId => {
                callback(userId);
            });
        }
        
        private async Task<string> AnonymousLoginAsync()
        {
            if (m_AuthReference == null)
            {
                Debug.LogError("Firebase Auth is not initialized. Cannot perform anonymous login.");
                return null;
            }

            try 
            {
                var result = await m_AuthReference.SignInAnonymouslyAsync();
                
                // Every failure, including an exception, ends as null rather than a thrown error,
                // and CoroutineWrapper passes that null on.
                if (result != null && result.User != null)
                {
                    Debug.Log($"Anonymous login successful, guest Id: {result.User.UserId}");
                    return result.User.UserId;
                }
                
                Debug.LogError("Anonymous login failed - no user returned");
                return null;
            }
            catch (Exception e)
            {
                Debug.LogError($"Anonymous login encountered an error: {e.Message}");
                return null;
            }
        }
        #endregion
        
        #region Validation Methods
        /// <summary>
        /// Runs the online checks in order and stops at the first failure: the local id exists, the
        /// user record is valid and in its group, and the group's other players load and are handed
        /// to GameManager. It reports through callback and raises onFinishValidation only when
        /// every step passed.
        /// </summary>
        public IEnumerator ValidateSaveData(Action<bool> callback = null)
        {
            string playerId = GameManager.Instance.ActiveSaveGame.PlayerId;
            if (string.IsNullOrEmpty(playerId))
            {
                callback?.Invoke(false);
                yield break;
            }
            
            // If player id is invalid, cannot play online
            // (either removed from Firebase or player id is cached locally)
            bool playerDataIsValid = false;
            // Yielding the nested coroutine waits for all of its reads before the captured flag is
            // tested.
            yield return CheckPlayerDataIsValid(playerId, isValid => {
                playerDataIsValid = isValid;
            });
            
            if (!playerDataIsValid)
            {
                callback?.Invoke(false);
                yield break;
            }

            // If other players cannot be retrieved, cannot play online
            bool otherPlayersRetrieved = false;
            yield return GetOtherPlayers(otherPlayers => {
                // Null means the ids were missing or the member list could not be read. An empty
                // list, for a player alone in the group, still counts as retrieved.
                if (otherPlayers != null)
                {
                    GameManager.Instance.SetOtherPlayers(otherPlayers);
                    otherPlayersRetrieved = true;
                }
            });
            
            if (!otherPlayersRetrieved)
            {
                Debug.LogError("Other players not retrieved");
                callback?.Invoke(false);
                yield break;
            }
            
            // all valid
            callback?.Invoke(true);
            
            onFinishValidation?.Invoke();
        }
        
        /// <summary>
        /// A failed read and a group with no data both report false.
        /// </summary>
        public IEnumerator CheckGroupIdExists(string groupId, Action<bool> callback)
        {
            if (string.IsNullOrEmpty(groupId))
            {
                callback(false);
                yield break;
            }
            
            var task = GetDatabaseSnapshot($"groups/{groupId}", "Check group exists");
            
            yield return CoroutineWrapper(task, snapshot => {
                bool exists = (snapshot != null && !string.IsNullOrEmpty(snapshot.GetRawJsonValue()));
                callback(exists);
            });
        }
        
        /// <summary>
        /// Reads the player's record, validates it and aligns the local group id with it. It then
        /// hands callback on to CheckPlayerExistsInGroup for the membership check from the group
        /// side.
        /// </summary>
        public IEnumerator CheckPlayerDataIsValid(string playerId, Action<bool> callback)
        {
            if (string.IsNullOrEmpty(playerId))
            {
                callback(false);
                yield break;
            }
            
            var task = GetDatabaseSnapshot($"users/{playerId}", "Check player data");
            DataSnapshot userSnapshot = null;
            
            yield return CoroutineWrapper(task, snapshot => {
                userSnapshot = snapshot;
            });
            
            if (userSnapshot == null || string.IsNullOrEmpty(userSnapshot.GetRawJsonValue()))
            {
                Debug.LogError($"No data found for player id: {playerId}");
                callback(false);
                yield break;
            }
            
            // Fields absent from the JSON keep their defaults, null for strings and 0 for numbers,
            // so a record without playerName or groupId fails validation.
            FirebaseUserData userData = JsonUtility.FromJson<FirebaseUserData>(userSnapshot.GetRawJsonValue());
            if (!ValidateAndHandleUserData(userData, playerId))
            {
                callback(false);
                yield break;
            }
            
            // next validate the user still exists in the group (validation from group id to user)
            yield return CheckPlayerExistsInGroup(playerId, GameManager.Instance.ActiveSaveGame.GroupId.ToString(), callback);
        }
        
        /// <summary>
        /// Membership is the set of keys under playerIds; their values are not read.
        /// </summary>
        public IEnumerator CheckPlayerExistsInGroup(string playerId, string groupId, Action<bool> callback)
        {
            var task = GetDatabaseSnapshot($"groups/{groupId}/playerIds", "Check player in group");
            
            yield return CoroutineWrapper(task, snapshot => {
                // A failed or timed-out read says nothing about membership, so it only fails the
                // check; an empty member list removes the local user.
                if (snapshot == null)
                {
                    Debug.LogError("Could not read the group's players");
                    callback(false);
                    return;
                }

                if (snapshot.ChildrenCount == 0)
                {
                    Debug.LogError("Player does not exist in group, removing user from Firebase");
                    RemoveUserData();
                    callback(false);
                    return;
                }
                
                // check if player id exists in snapshot keys
                bool playerExistsInGroup = false;
                // Keys are compared exactly, so ids that differ only in case do not match.
                foreach (var snapshotChild in snapshot.Children)
                {
                    if (snapshotChild.Key == playerId)
                    {
                        playerExistsInGroup = true;
                        break;
                    }
                }
                
                // A non-empty group without this player is handled like an empty one: the user
                // data is deleted and the check fails.
                if (!playerExistsInGroup)
                {
                    Debug.LogError("Player does not exist in group, removing user from Firebase");
                    RemoveUserData();
                }

                callback(playerExistsInGroup);
            });
        }
        
        /// <summary>
        /// A failed read reports the group as full. With MaxUsersPerGroup 4, three members give
        /// true and four give false. A group node that does not exist has no children and passes,
        /// since existence is what CheckGroupIdExists reports.
        /// </summary>
        public IEnumerator CheckGroupIsntFull(string groupId, Action<bool> callback)
        {
            var task = GetDatabaseSnapshot($"groups/{groupId}/playerIds", "Check group size");
            
            yield return CoroutineWrapper(task, snapshot => {
                if (snapshot == null)
                {
                    callback(false);
                    return;
                }
                
                bool isGroupNotFull = snapshot.ChildrenCount < GameSettings.Instance.MaxUsersPerGroup;
                callback(isGroupNotFull);
            });
        }
        
        /// <summary>
        /// Downloads the whole users node and scans every record's playerName. The comparison is
        /// ordinal and ignores case, so "Fox" clashes with an existing "FOX", and records without a
        /// name are ignored.
        /// </summary>
        public IEnumerator CheckUsernameIsUnique(string username, Action<bool> callback)
        {
            if (string.IsNullOrEmpty(username))
            {
                Debug.LogError("Username is null or empty");
                callback(false);
                yield break;
            }
            
            var task = GetDatabaseSnapshot("users", "Check username uniqueness");
            
            yield return CoroutineWrapper(task, snapshot => {
                // A failed read cannot show the name is free, so it fails the check.
                if (snapshot == null)
                {
                    callback(false);
                    return;
                }

                // An empty users node means no names are taken.
                if (snapshot.ChildrenCount == 0)
                {
                    callback(true);
                    return;
                }
                            
                foreach (DataSnapshot childSnapshot in snapshot.Children)
                {
                    string existingName = childSnapshot.Child("playerName").Value?.ToString();
                    if (!string.IsNullOrEmpty(existingName) && 
                        existingName.Equals(username, StringComparison.OrdinalIgnoreCase))
                    {
                        Debug.LogError($"Username is already taken: {existingName}");
                        callback(false);
                        return;
                    }
                }
                
                callback(true);
            });
        }
        #endregion

        #region Player Methods
        /// <summary>
        /// The shape of a users/{playerId} record; JsonUtility maps these field names to the JSON
        /// keys in both directions.
        /// </summary>
        [Serializable]
        public class FirebaseUserData
        {
            public string playerName;
            /// <summary>
            /// Stored as a string although the local save keeps an int; ValidateAndHandleUserData
            /// parses it back.
            /// </summary>
            public string groupId;
            /// <summary>
            /// Unix time in seconds, UTC, set on each write.
            /// </summary>
            public long lastTimePlayed;
            public int lastScenarioId;
            public int stoneImgId;
        }
        
        /// <summary>
        /// Reads the group's member keys, then each other member's record one at a time, and each
        /// read gets its own 10-second timeout. It passes null when the player id is empty or the
        /// member list can't be read. Otherwise it passes a list without the local player and
        /// without members whose records fail to load or validate.
        /// </summary>
        public IEnumerator GetOtherPlayers(Action<List<FirebaseUserData>> callback)
        {
            string playerId = GameManager.Instance.ActiveSaveGame.PlayerId;
            string groupId = GameManager.Instance.ActiveSaveGame.GroupId.ToString();
            if (string.IsNullOrEmpty(playerId) || string.IsNullOrEmpty(groupId))
            {
                Debug.LogError("Player id or group id is null or empty");
                callback(null);
                yield break;
            }
            
            var groupTask = GetDatabaseSnapshot($"groups/{groupId}/playerIds", "Get group players");
            DataSnapshot groupSnapshot = null;
            
            yield return CoroutineWrapper(groupTask, snapshot => {
                groupSnapshot = snapshot;
            });
            
            if (groupSnapshot == null)
            {
                callback(null);
                yield break;
            }
            
            List<FirebaseUserData> otherPlayers = new List<FirebaseUserData>();
            
            foreach (DataSnapshot groupChild in groupSnapshot.Children)
            {
                string otherPlayerId = groupChild.Key;
                // The local player is left out, so a group of three yields at most two entries.
                if (otherPlayerId == playerId) continue;
                
                var userTask = GetDatabaseSnapshot($"users/{otherPlayerId}", "Get user data");
                DataSnapshot userSnapshot = null;
                
                yield return CoroutineWrapper(userTask, snapshot => {
                    userSnapshot = snapshot;
                });
                
                // Only a failed read lands here; a missing user gives a non-null snapshot with
                // null JSON, which JsonUtility turns into a null record that fails validation
                // below. A failed read says nothing about the member, so it is only skipped.
                if (userSnapshot == null)
                {
                    Debug.LogError($"Error getting user data for {otherPlayerId}, skipping them");
                    continue;
                }
                
                FirebaseUserData userData = JsonUtility.FromJson<FirebaseUserData>(userSnapshot.GetRawJsonValue());
                // Invalid records are only dropped from the list; they do not fail the whole call.
                if (!IsUserDataValid(userData))
                {
                    Debug.LogError($"Other player data isn't valid for {otherPlayerId}, not adding to collection of players");
                    continue;
                }
                
                otherPlayers.Add(userData);
            }
            
            callback(otherPlayers);
        }
        
        /// <summary>
        /// These rules are shared by reads and writes: a non-null record, non-empty groupId and
        /// playerName, and no negative scenario id, stone image id or timestamp. Zero passes each
        /// numeric check.
        /// </summary>
        private bool IsUserDataValid(FirebaseUserData userData)
        {
            if (userData == null)
            {
                Debug.LogError("User data is null");
                return false;
            }
            
            if (string.IsNullOrEmpty(userData.groupId))
            {
                Debug.LogError("User data groupId is null or empty");
                return false;
            }
            
            if (string.IsNullOrEmpty(userData.playerName))
            {
                Debug.LogError("User data playerName is null or empty");
                return false;
            }
            
            if (userData.lastScenarioId < 0)
            {
                Debug.LogError($"User data lastScenarioId is invalid: {userData.lastScenarioId}");
                return false;
            }
            
            if (userData.stoneImgId < 0)
            {
                Debug.LogError($"User data stoneImgId is invalid: {userData.stoneImgId}");
                return false;
            }
            
            if (userData.lastTimePlayed < 0)
            {
                Debug.LogError($"User data lastTimePlayed is invalid: {userData.lastTimePlayed}");
                return false;
            }
            
            return true;
        }
        #endregion

        #region Editor Methods
        /// <summary>
        /// Inspector inputs for AddNewGroup; the code becomes the group's key under groups.
        /// </summary>
        [SerializeField] private uint newGroupCode;
        [SerializeField] private string newGroupName;
        
        [Serializable]
        public class FirebaseGroupData
        {
            public string groupName;
            public List<string> playerIds;
        }

        /// <summary>
        /// The write replaces the whole node at groups/{code}, so reusing an existing code replaces
        /// its name and member list with the new, empty one.
        /// </summary>
        private async void AddNewGroup()
        {
            Debug.Log($"AddNewGroup clicked, dbRef: {m_DatabaseReference}");
            
            FirebaseGroupData newGroup = new FirebaseGroupData
            {
                groupName = newGroupName,
                playerIds = new List<string>()
            };
            // This json is only logged; SetDatabaseJsonValue serializes newGroup again itself.
            string json = JsonUtility.ToJson(newGroup);
            
            Debug.Log($"json: {json}");
            bool success = await SetDatabaseJsonValue($"groups/{newGroupCode}", newGroup, "Add new group");
            
            if (success)
            {
                Debug.Log("Group added successfully!");
            }
            else
            {
                Debug.LogError("Failed to add group");
            }
        }
        
        /// <summary>
        /// Logs the app's settings, the whole database root and every user record. It reads through
        /// the references directly, so read errors are not turned into null as they are in the
        /// helpers above.
        /// </summary>
        private async void TestDatabaseRoot()
        {
            Debug.LogError("Firebase App Name: " + m_DatabaseReference.Database.App.Name);
            Debug.LogError("Firebase DB URL: " + m_DatabaseReference.Database.App.Options.DatabaseUrl);
            Debug.LogError("Firebase Project ID: " + m_DatabaseReference.Database.App.Options.ProjectId);
            Debug.LogError("Firebase App ID: " + m_DatabaseReference.Database.App.Options.AppId);
            
            var usersRef = m_DatabaseReference.Child("users");
            
            // List users content
            var rootSnapshot = await m_DatabaseReference.GetValueAsync();
            Debug.LogError("Root snapshot: " + rootSnapshot.GetRawJsonValue());
            
            var usersSnapshot = await usersRef.GetValueAsync();
            Debug.LogError("Users snapshot: " + usersSnapshot.GetRawJsonValue());
            Debug.LogError("Users children count: " + usersSnapshot.ChildrenCount);
            
            foreach (var child in usersSnapshot.Children)
            {
                Debug.LogError($"User key: {child.Key} data: {child.GetRawJsonValue()}");
            }
        }
        #endregion
    }
}

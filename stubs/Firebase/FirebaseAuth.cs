// Stand-in for Firebase (Firebase, Firebase.Auth): a local app and anonymous sign-in kept in a file under the persistent data path. Not the real library.
using System.IO;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Firebase.Database;
using UnityEngine;

namespace Firebase
{
    public sealed class AppOptions
    {
        public string AppId { get; set; }
        public string DatabaseUrl { get; set; }
        public string ProjectId { get; set; }
    }

    public sealed class FirebaseApp
    {
        internal static readonly FirebaseApp DefaultInstance = new FirebaseApp();

        private FirebaseApp()
        {
            // These options are fixed values in this stub, while Firebase reads them from the
            // app's configuration file.
            Options = new AppOptions
            {
                AppId = "1:0:dotnet:local-stand-in",
                DatabaseUrl = "file://" + Path.GetFullPath(FirebaseDatabase.FilePath).Replace('\\', '/'),
                ProjectId = "local-stand-in"
            };
        }

        public string Name => "[DEFAULT]";
        public AppOptions Options { get; }
    }
}

namespace Firebase.Auth
{
    public sealed class FirebaseUser
    {
        internal FirebaseUser(string userId)
        {
            UserId = userId;
        }

        public string UserId { get; }
    }

    public sealed class AuthResult
    {
        internal AuthResult(FirebaseUser user)
        {
            User = user;
        }

        public FirebaseUser User { get; }
    }

    // The signed-in user and the count of ids issued live in a small file, read at each call, so a second run is the
    // same user until SignOut. Ids come from a generator seeded by the data path and that count.
    public sealed class FirebaseAuth
    {
        private const string Alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

        public static FirebaseAuth DefaultInstance { get; } = new FirebaseAuth();

        public FirebaseUser CurrentUser
        {
            get
            {
                string uid = (string)Load()["uid"];
                return uid == null ? null : new FirebaseUser(uid);
            }
        }

        /// <summary>
        /// In this stub, sign-in finishes at once with no network call and returns a task that is
        /// already complete, while Firebase signs the user in through its auth service.
        /// </summary>
        public Task<AuthResult> SignInAnonymouslyAsync()
        {
            JsonObject state = Load();
            if (state["uid"] == null)
            {
                int issued = (int?)state["issued"] ?? 0;
                uint seed = 2166136261;
                foreach (byte b in Encoding.UTF8.GetBytes(Application.persistentDataPath))
                {
                    seed = (seed * 16777619) ^ b;
                }
                System.Random random = new System.Random((int)seed + issued);
                StringBuilder uid = new StringBuilder();
                for (int i = 0; i < 28; i++)
                {
                    uid.Append(Alphabet[random.Next(Alphabet.Length)]);
                }
                state["uid"] = uid.ToString();
                state["issued"] = issued + 1;
                Save(state);
            }
            return Task.FromResult(new AuthResult(CurrentUser));
        }

        public void SignOut()
        {
            JsonObject state = Load();
            state.Remove("uid");
            Save(state);
        }

        private static string FilePath => Path.Combine(Application.persistentDataPath, "firebase-auth.json");

        private static JsonObject Load()
        {
            return File.Exists(FilePath) ? JsonNode.Parse(File.ReadAllText(FilePath)) as JsonObject ?? new JsonObject() : new JsonObject();
        }

        private static void Save(JsonObject state)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            File.WriteAllText(FilePath, state.ToJsonString());
        }
    }
}

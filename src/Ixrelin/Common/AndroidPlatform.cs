/*
 * Adapts Google Play Games to Unity's ISocialPlatform. Once Activate installs the shared instance
 * as Social.Active, code using Unity's Social API reaches Play Games. Achievement queries read
 * from the AndroidClient when one is present, wrap each entry in AchievementWrapper and cache the
 * array, and that one array serves both the description and the achievement callbacks; otherwise
 * the queries fall through to PlayGamesPlatform. Saved-state loads and saves first derive a
 * snapshot base name from the account file path, then use slot 0, with StateLoadedListener turning
 * the Play Games callbacks back into plain delegates. Members with no Play Games mapping throw
 * NotImplementedException.
 */
using System;
using System.Linq;
using GooglePlayGames;
using GooglePlayGames.Android;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Ixrelin.Common
{
    internal class AndroidPlatform : ISocialPlatform
    {
        #region シングルトン
        /// <summary>
        /// Created eagerly by the static initializer, so Instance is never null and every caller
        /// shares one achievement cache.
        /// </summary>
        private static AndroidPlatform _instance = new AndroidPlatform();

        public static AndroidPlatform Instance
        {
            get { return _instance; }
        }
        #endregion
        /// <summary>
        /// Must run before code calls Unity's Social methods; from then on those calls dispatch to
        /// this instance.
        /// </summary>
        public static AndroidPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        /// <summary>
        /// Captured once when the singleton is built, whereas the static GetAndroidClient below
        /// reads PlayGamesPlatform.Instance anew on each call.
        /// </summary>
        private readonly PlayGamesPlatform _playGamesPlatform = PlayGamesPlatform.Instance;

        /// <summary>
        /// Built on the first achievement load through an AndroidClient and reused afterwards;
        /// later loads do not query the client again, so the array reflects the state at that first
        /// load.
        /// </summary>
        AchievementWrapper[] _achievementWrapperArray;

        #region ISocialPlatform
        public void Authenticate(ILocalUser user, Action<bool> callback)
        {
            user.Authenticate(callback);
        }

        public IAchievement CreateAchievement()
        {
            throw new NotImplementedException();
        }

        public ILeaderboard CreateLeaderboard()
        {
            throw new NotImplementedException();
        }

        public bool GetLoading(ILeaderboard board)
        {
            throw new NotImplementedException();
        }

        public void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback)
        {

            // The cast yields null when Play Games has no client or the client is not an
            // AndroidClient; the whole request then goes to PlayGamesPlatform and the cache is not
            // touched.
            AndroidClient client = _playGamesPlatform.GetPlayGamesClient() as AndroidClient;
            if (client == null)
            {
                _playGamesPlatform.LoadAchievementDescriptions(callback);
                return;
            }

            // With a null callback nothing is loaded or cached.
            if (callback != null)
            {
                if (_achievementWrapperArray == null)
                {
                    _achievementWrapperArray = (from achievement in client.GetAchievements() select new AchievementWrapper(achievement)).ToArray();
                }
                // AchievementWrapper implements IAchievementDescription, so array covariance lets
                // the cached array pass as that array type.
                callback(_achievementWrapperArray);
            }
        }

        public void LoadAchievements(Action<IAchievement[]> callback)
        {
            AndroidClient client = _playGamesPlatform.GetPlayGamesClient() as AndroidClient;
            if (client == null)
            {
                _playGamesPlatform.LoadAchievements(callback);
                return;
            }

            if (callback != null)
            {
                if (_achievementWrapperArray == null)
                {
                    // Same cache as LoadAchievementDescriptions: whichever runs first fills it,
                    // and the other receives the identical array, typed this time as
                    // IAchievement[].
                    _achievementWrapperArray = (from achievement in client.GetAchievements() select new AchievementWrapper(achievement)).ToArray();
                }
                callback(_achievementWrapperArray);
            }
        }

        public void LoadFriends(ILocalUser user, Action<bool> callback)
        {
            throw new NotImplementedException();
        }

        public void LoadScores(ILeaderboard board, Action<bool> callback)
        {
            throw new NotImplementedException();
        }

        public void LoadScores(string leaderboardID, Action<IScore[]> callback)
        {
            throw new NotImplementedException();
        }

        public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
        {
            throw new NotImplementedException();
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            _playGamesPlatform.ReportProgress(achievementID, progress, callback);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            throw new NotImplementedException();
        }

        public void ShowAchievementsUI()
        {
            _playGamesPlatform.ShowAchievementsUI();
        }

        public void ShowLeaderboardUI()
        {
            throw new NotImplementedException();
        }

        public ILocalUser localUser
        {
            get { return _playGamesPlatform.localUser; }
        }
        #endregion

        /// <summary>
        /// Looks up the current client on every call, so it returns null until Play Games has
        /// created an AndroidClient.
        /// </summary>
        private static AndroidClient GetAndroidClient()
        {
            return GooglePlayGames.PlayGamesPlatform.Instance.GetPlayGamesClient() as AndroidClient;
        }

        public string GetCurrentAccountName()
        {
            AndroidClient client = GetAndroidClient();
            if (client != null)
            {
                return client.GetCurrentAccountName();
            }

            // Without a client this fixed literal is returned rather than null, so callers always
            // get a printable string.
            return "Fail Get Client";
        }

        /// <summary>
        /// Builds the snapshot name from the account path's file name without its extension. ASCII
        /// letters, digits, '-', '.' and '~' are kept, and every other char becomes '_', so 'my
        /// save#1.json' gives 'my_save_1'. Without an AndroidClient the name is left as it was.
        /// </summary>
        private static void SetupSnapshotBaseName()
        {
            AndroidClient client = GetAndroidClient();
            if (client != null)
            {
                string name = System.IO.Path.GetFileNameWithoutExtension(Ixrelin.Network.Api.GetAccountPath());
                System.Text.StringBuilder encodeName = new System.Text.StringBuilder();
                foreach (var x in name.ToCharArray())
                {
                    if ((x >= 'A') && (x <= 'Z'))
                    {
                        encodeName.Append(x);
                    }
                    else if ((x >= 'a') && (x <= 'z'))
                    {
                        encodeName.Append(x);
                    }
                    else if ((x >= '0') && (x <= '9'))
                    {
                        encodeName.Append(x);
                    }
                    else if ((x == '-') || (x == '.') || (x == '~'))
                    {
                        encodeName.Append(x);
                    }
                    else
                    {
                        encodeName.Append('_');
                    }
                }
                client.SnapshotBaseName = encodeName.ToString();
            }
        }
        
        public void LoadState(Action<bool, byte[]> loadedCallback)
        {
            // The base name is set before every load, so the snapshot follows the account path as
            // it is at the time of the call.
            SetupSnapshotBaseName();
            // Slot 0 is the only slot used here; the listener gets no save delegate, so a save
            // notification on it does nothing.
            _playGamesPlatform.LoadState(0, new StateLoadedListener(loadedCallback, null));
        }

        public void UpdateState(byte[] data, Action<bool> saveCallback)
        {
            SetupSnapshotBaseName();
            // Mirror of LoadState: only the save delegate is given, so load notifications are
            // ignored.
            _playGamesPlatform.UpdateState(0, data, new StateLoadedListener(null, saveCallback));
        }

        public void SignOut()
        {
            AndroidClient client = GetAndroidClient();
            if (client != null)
            {
                client.SignOut();
            }
        }

        #region Internal
        /// <summary>
        /// One object serves both Unity achievement interfaces, which lets the same cached array
        /// answer both load calls; every read goes to the wrapped Play Games Achievement.
        /// </summary>
        class AchievementWrapper : IAchievementDescription, IAchievement
        {
            private readonly Achievement _achievement;
            private double? _percentCompleted;

            public AchievementWrapper(Achievement achievement)
            {
                _achievement = achievement;
            }

            public string achievedDescription
            {
                get
                {
                    return _achievement.Description;
                }
            }

            public bool hidden
            {
                get
                {
                    // Unity's flag is the inverse of the Play Games revealed state.
                    return !_achievement.IsRevealed;
                }
            }

            public string id
            {
                get
                {
                    return _achievement.Id;
                }
                set
                {
                    // Writes through to the wrapped Achievement, so the change is seen by every
                    // holder of the cached array.
                    _achievement.Id = value;
                }
            }

            public Texture2D image
            {
                get
                {
                    throw new NotImplementedException();
                }
            }

            public int points
            {
                get
                {
                    // The achievement's total step count is reported as its points.
                    return _achievement.TotalSteps;
                }
            }

            public string title
            {
                get
                {
                    return _achievement.Name;
                }
            }

            public string unachievedDescription
            {
                get
                {
                    throw new NotImplementedException();
                }
            }


            public void ReportProgress(Action<bool> callback)
            {
                // Routes through the singleton's ReportProgress with the percentCompleted value,
                // so a wrapper whose value was never set reports 0 or 100.
                AndroidPlatform.Instance.ReportProgress(id, percentCompleted, callback);
            }

            public bool completed
            {
                get
                {
                    return _achievement.IsUnlocked;
                }
            }

            public DateTime lastReportedDate
            {
                get
                {
                    throw new NotImplementedException();
                }
            }

            public double percentCompleted
            {
                get
                {
                    // Until a value is set, only 0 or 100 is reported; incremental steps are
                    // not reflected.
                    return _percentCompleted ?? (_achievement.IsUnlocked ? 100.0 : 0.0);
                }
                set
                {
                    _percentCompleted = value;
                }
            }
        }

        /// <summary>
        /// Adapts the Play Games state listener to two delegates; either may be null, and a null
        /// delegate turns its notification into a no-op.
        /// </summary>
        class StateLoadedListener : OnStateLoadedListener
        {
            private readonly Action<bool, byte[]> _loaded;
            private readonly Action<bool> _saved;

            public StateLoadedListener(Action<bool, byte[]> loaded, Action<bool> saved)
            {
                _loaded = loaded;
                _saved = saved;
            }

            public void OnStateLoaded(bool success, int slot, byte[] data)
            {
                if (_loaded != null)
                {
                    _loaded(success, data);
                }
            }

            public byte[] OnStateConflict(int slot, byte[] localData, byte[] serverData)
            {
                // The message text is passed only when MainLoop.IsTTY() is true; otherwise an
                // empty string is logged.
                Debug.Api.ConsoleLogError(!MainLoop.IsTTY() ? string.Empty : "NotImplementedException OnStateConflict");
                // A conflict always resolves to the local copy, and the server copy is dropped.
                return localData;
            }

            public void OnStateSaved(bool success, int slot)
            {
                if (_saved != null)
                {
                    _saved(success);
                }
            }
        }
        #endregion
    }
}

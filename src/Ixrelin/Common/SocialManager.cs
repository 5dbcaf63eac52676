using System;
using UnityEngine.SocialPlatforms;

namespace Ixrelin.Common
{
    /// <summary>
    /// Sign-in and achievements of the platform game services, through AndroidPlatform, which it
    /// installs as Social.Active. Achievement state is what the last UpdateAchievements loaded.
    /// </summary>
    internal class SocialManager
    {
        #region シングルトン
        private static SocialManager _instance = null;

        public static SocialManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new SocialManager();
                }
                return _instance;
            }
        }
        #endregion

        private readonly AndroidPlatform _platform;
        private IAchievementDescription[] _descriptions = new IAchievementDescription[0];
        private IAchievement[] _achievements = new IAchievement[0];

        private SocialManager()
        {
            _platform = AndroidPlatform.Activate();
        }

        public bool IsAuthenticated
        {
            get { return _platform.localUser.authenticated; }
        }

        public string GetUserId()
        {
            return _platform.localUser.id;
        }

        public string GetUserDisplayName()
        {
            return _platform.localUser.userName;
        }

        public string GetCurrentAccountName()
        {
            return _platform.GetCurrentAccountName();
        }

        /// <summary>
        /// The callback runs once the attempt is over, signed in or not; a successful sign-in
        /// loads the achievements first.
        /// </summary>
        public void Authenticate(Action callback)
        {
            _platform.Authenticate(_platform.localUser, (success) =>
            {
                if (success)
                {
                    UpdateAchievements();
                }
                if (callback != null)
                {
                    callback();
                }
            });
        }

        public void ShowAchievementsUI()
        {
            _platform.ShowAchievementsUI();
        }

        public void ReportProgress(string id, double progress, Action<bool> callback)
        {
            _platform.ReportProgress(id, progress, (success) =>
            {
                if (success)
                {
                    UpdateAchievements();
                }
                if (callback != null)
                {
                    callback(success);
                }
            });
        }

        /// <summary>
        /// Percent completed of the achievement, 0 when it is not loaded.
        /// </summary>
        public double GetProgress(string id)
        {
            foreach (var achievement in _achievements)
            {
                if (achievement.id == id)
                {
                    return achievement.percentCompleted;
                }
            }
            return 0.0;
        }

        public IAchievementDescription[] GetAchievementDescriptions()
        {
            return _descriptions;
        }

        /// <summary>
        /// Reloads achievement descriptions and progress; nothing happens while achievements are
        /// off or nobody is signed in.
        /// </summary>
        public void UpdateAchievements()
        {
            if (!Ixrelin.App.Api.IsAchievement() || !IsAuthenticated)
            {
                return;
            }
            _platform.LoadAchievementDescriptions((descriptions) => _descriptions = descriptions);
            _platform.LoadAchievements((achievements) => _achievements = achievements);
        }

        public void SignOut()
        {
            _platform.SignOut();
        }
    }
}

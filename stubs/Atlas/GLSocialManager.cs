// Stand-in for the publisher SDK's sign-in and social service (atlas.SocialLib.GLSocialManager).
// Signing in to any service signs in one local stand-in user; its leaderboards and achievements are
// kept in memory and every request is answered successfully for it.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace atlas.SocialLib
{
    public class GLSocialManager
    {
        public delegate void CallbackDelegate_SNSLoginChanged(bool connected, string errorMsg);
        public delegate void CallbackDelegate_FacebookLogInGaiaResult(bool success);
        public delegate void CallbackDelegate_SNSGetUserIdResult(bool success, string userId, string errorMsg);
        public delegate void CallbackDelegate_SNSGetUserNameResult(bool success, string userName, string errorMsg);
        public delegate void CallbackDelegate_SNSGetUserAvatarResult(bool success, string avatarUrl, string errorMsg);
        public delegate void CallbackDelegate_SNSGetAccessTokenResult(string accessToken);
        public delegate void CallbackDelegate_FbPostToWallResult(bool isSuccess, string errorMessage);
        public delegate void CallbackDelegate_SNSPostLeaderboardScoreResult(bool success);
        public delegate void CallbackDelegate_SNSShowLeaderboardByIdResult(bool success);
        public delegate void CallbackDelegate_SNSGetLeaderboardsResult(bool success, string data);
        public delegate void CallbackDelegate_SNSPostAchievementResult(bool success);
        public delegate void CallbackDelegate_SNSChangeAchievementResult(bool success);
        public delegate void CallbackDelegate_SNSResetAchievementsResult(bool success);
        public delegate void CallbackDelegate_SNSShowAllAchievementsResult(bool success);

        public static CallbackDelegate_SNSLoginChanged s_fbLoginChangedCompletedCallback;
        public static CallbackDelegate_SNSLoginChanged s_gcLoginChangedCompletedCallback;
        public static CallbackDelegate_SNSLoginChanged s_gapiLoginChangedCompletedCallback;

        static CallbackDelegate_FacebookLogInGaiaResult s_fbLoginGaiaResultCallback;
        static readonly HashSet<SNS> s_loggedIn = new HashSet<SNS>();
        static readonly Dictionary<string, int> s_scores = new Dictionary<string, int>();
        static readonly Dictionary<string, int> s_achievements = new Dictionary<string, int>();

        public static ResponseValue GLSocialRegisterAutoLoginCompletedCallback(SNS sns, CallbackDelegate_SNSLoginChanged callback)
        {
            return AtlasStandIn.Register(callback);
        }

        public static void RegisterFbLoginGaiaResultCallback(CallbackDelegate_FacebookLogInGaiaResult callback)
        {
            s_fbLoginGaiaResultCallback = callback;
        }

        public static bool GLSocialIsLoggedIn(SNS sns)
        {
            return s_loggedIn.Contains(sns);
        }

        public static void GLSocialLogin(SNS sns, CallbackDelegate_SNSLoginChanged callback)
        {
            s_loggedIn.Add(sns);
            Debug.Log("[Social stand-in] " + sns + ": signed in " + AtlasStandIn.LocalUser);
            callback(true, string.Empty);
            if (sns == SNS.Facebook && s_fbLoginGaiaResultCallback != null)
            {
                s_fbLoginGaiaResultCallback(true);
            }
        }

        public static void GLSocialLogout(SNS sns, CallbackDelegate_SNSLoginChanged callback)
        {
            s_loggedIn.Remove(sns);
            Debug.Log("[Social stand-in] " + sns + ": signed out");
            callback(false, string.Empty);
        }

        public static void GLSocialGetUserId(SNS sns, CallbackDelegate_SNSGetUserIdResult callback)
        {
            callback(true, AtlasStandIn.LocalUser, string.Empty);
        }

        public static void GLSocialGetUserName(SNS sns, CallbackDelegate_SNSGetUserNameResult callback)
        {
            callback(true, AtlasStandIn.LocalUser, string.Empty);
        }

        public static void GLSocialGetUserAvatar(SNS sns, CallbackDelegate_SNSGetUserAvatarResult callback)
        {
            callback(true, string.Empty, string.Empty);
        }

        public static void GLSocialGetAccessToken(SNS sns, CallbackDelegate_SNSGetAccessTokenResult callback)
        {
            callback("standin-access-token");
        }

        public static int ATLAS_GetFacebookUserIDBufferSize()
        {
            return GLSocialIsLoggedIn(SNS.Facebook) ? AtlasStandIn.LocalUser.Length + 1 : 0;
        }

        public static void ATLAS_GetFacebookUserID(StringBuilder userId, int bufferSize)
        {
            userId.Clear().Append(AtlasStandIn.LocalUser);
        }

        public static void GLSocialFbPostToWall(string message, string link, string title, string picture, string caption, string description, string gameName, CallbackDelegate_FbPostToWallResult callback)
        {
            Debug.Log("[Social stand-in] posted \"" + title + "\": " + message + " " + link);
            callback(true, string.Empty);
        }

        public static void GLSocialPostLeaderboardScore(SNS sns, string leaderboardId, int score, CallbackDelegate_SNSPostLeaderboardScoreResult callback)
        {
            int best;
            if (!s_scores.TryGetValue(leaderboardId, out best) || score > best)
            {
                s_scores[leaderboardId] = score;
            }
            callback(true);
        }

        public static void GLSocialShowLeaderboardById(SNS sns, string leaderboardId, CallbackDelegate_SNSShowLeaderboardByIdResult callback)
        {
            int best;
            s_scores.TryGetValue(leaderboardId, out best);
            Debug.Log("[Social stand-in] leaderboard " + leaderboardId + ": 1. " + AtlasStandIn.LocalUser + " " + best);
            callback(true);
        }

        public static void GLSocialGetLeaderboards(SNS sns, CallbackDelegate_SNSGetLeaderboardsResult callback)
        {
            List<string> entries = new List<string>();
            foreach (KeyValuePair<string, int> score in s_scores)
            {
                entries.Add("{\"id\":\"" + score.Key + "\",\"score\":" + score.Value + "}");
            }
            callback(true, "[" + string.Join(",", entries) + "]");
        }

        public static void GLSocialPostAchievement(SNS sns, string achievementId, CallbackDelegate_SNSPostAchievementResult callback)
        {
            s_achievements[achievementId] = 100;
            callback(true);
        }

        public static void GLSocialChangeAchievement(SNS sns, string achievementId, int score, CallbackDelegate_SNSChangeAchievementResult callback)
        {
            s_achievements[achievementId] = score;
            callback(true);
        }

        public static void GLSocialResetAchievements(SNS sns, CallbackDelegate_SNSResetAchievementsResult callback)
        {
            s_achievements.Clear();
            callback(true);
        }

        public static void GLSocialShowAllAchievements(SNS sns, CallbackDelegate_SNSShowAllAchievementsResult callback)
        {
            foreach (KeyValuePair<string, int> achievement in s_achievements)
            {
                Debug.Log("[Social stand-in] achievement " + achievement.Key + ": " + achievement.Value + "%");
            }
            callback(true);
        }
    }
}

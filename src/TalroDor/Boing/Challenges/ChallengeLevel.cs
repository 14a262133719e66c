using System;

namespace TalroDor.Boing.Challenges
{
    public enum CHALLENGE_CAMERA
    {
        CAMERA_NORMAL,
        CAMERA_INVERT,
        CAMERA_ORTHO
    }

    public enum CHALLENGE_TYPE
    {
        NONE,
        PLATFORMS,
        DIAMONDS,
        PERFECTS
    }

    public enum GAME_TYPE
    {
        NORMAL,
        FAST,
        SLOW
    }

    /// <summary>
    /// A challenge: reach target platforms, diamonds or perfects, seen by the given camera, at the given
    /// speed.
    /// </summary>
    [Serializable]
    public class ChallengeLevel
    {
        public CHALLENGE_TYPE challengeType;
        public CHALLENGE_CAMERA challengeCamera;
        public GAME_TYPE gameType;
        public int target;
    }

    public static class ChallengeLevelExtension
    {
        /// <summary>
        /// No challenge is played: none picked, or the NONE level.
        /// </summary>
        public static bool isNull(this ChallengeLevel level)
        {
            return level == null || level.challengeType == CHALLENGE_TYPE.NONE;
        }
    }
}

/*
 * Forwards three game events to the publisher's tracking call, each under a fixed event name. Game
 * start sends no parameters, while the other two send a dictionary whose keys name each value.
 */
using System.Collections.Generic;

namespace TalroDor.Boing
{
    /// <summary>
    /// Analytics events, sent on to the publisher's SDK.
    /// </summary>
    public static class EventManager
    {
        public static void OnGameStart()
        {
            VoodooSauce.TrackCustomEvent("game_start", null);
        }

        public static void OnGameOver(int point, bool continued)
        {
            VoodooSauce.TrackCustomEvent("game_over", new Dictionary<string, object> { { "point", point }, { "continued", continued } });
        }

        public static void OnUnlockWorldBuilder(int level)
        {
            VoodooSauce.TrackCustomEvent("unlock_world_builder", new Dictionary<string, object> { { "level", level } });
        }
    }
}

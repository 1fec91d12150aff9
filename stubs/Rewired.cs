// Stand-in for the Rewired input plug-in: players whose axes and button presses the host sets,
// as a device would.
using System.Collections.Generic;

namespace Rewired
{
    public static class ReInput
    {
        public static PlayerHelper players = new PlayerHelper();

        public class PlayerHelper
        {
            private readonly Dictionary<int, Player> players = new Dictionary<int, Player>();

            public Player GetPlayer(int playerId)
            {
                if (!players.ContainsKey(playerId))
                    players[playerId] = new Player();
                return players[playerId];
            }
        }
    }

    public class Player
    {
        private readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private readonly HashSet<string> presses = new HashSet<string>();

        public float GetAxis(string actionName) => axes.TryGetValue(actionName, out float value) ? value : 0;

        /// <summary>True once per press.</summary>
        public bool GetButtonDown(string actionName) => presses.Remove(actionName);

        public void SetAxis(string actionName, float value) { axes[actionName] = value; }

        public void Press(string actionName) { presses.Add(actionName); }
    }
}

// Stand-in for the publisher SDK's game configuration asset (atlas.GameConfig): the fields the game
// reads. The assets are Resources/GartaNix/*Config (JSON); Bridge sends one as the creation settings.
using UnityEngine;

namespace atlas
{
    public class GameConfig : ScriptableObject
    {
        public string SKU;
        public string gameVersion;
        public string version;
        public bool hasIAP;
        public string igp_code;
        public string pid;
        public string ggi;
        public string client_id;
        public string game_operator;
        public string facebookPageLink;
        public string rateGameLink;
        public string updateGameLink;
        public string shareLink;
        public bool useShortLinkForRateGame;
        public bool useShortLinkForUpdateGame;
        public bool enableLocalPN;
        public bool enableOnlinePN;
        public bool useAgeGate;
    }
}

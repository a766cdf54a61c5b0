/*
 * Shows a win count from HokmGame both as a number and as a row of card tokens, choosing this
 * player's or the opponent's count by isme and MyRole, and redraws only when the count changes.
 */
using TelviTo.Models.NetworkModels.Enums;
using UnityEngine;
using UnityEngine.UI;

namespace Code
{
    public class GameWinIndicator : MonoBehaviour
    {
        /// <summary>
        /// Starts at 0, so a count of zero on the first frame leaves the label and pack untouched.
        /// </summary>
        int oldWin = 0;
        public Text MyLabel;
        public bool isme = true;
        private void Update()
        {
            int res = 0;

            if (isme) res = GameBase.MyRole == Role.Player1 ? HokmGame.P1Win : HokmGame.P2Win;
            else res = GameBase.MyRole == Role.Player1 ? HokmGame.P2Win : HokmGame.P1Win;

            if (oldWin == res) return;

            oldWin = res;
            MyLabel.text = res.ToString();
            string cards = "";
            // Builds one BB token per win and drops the trailing dash; for example, 3 gives
            // BB-BB-BB, while 0 gives an empty string that clears the pack.
            for (int i = 0; i < res; i++)
            {
                cards += "BB-";
            }
            if (cards.Length > 0)
            {
                cards = cards.Substring(0, cards.Length - 1);
            }
            GetComponent<CardPack>().handstr = cards;
        }
    }
}

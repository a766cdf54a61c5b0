/*
 * Builds the backgammon board's bead objects from the shared game state in BackGammon.gameLogic,
 * and shows the dice button when the local player may throw. Anchor transforms are looked up by
 * scene name in Awake and again at each SetupBeads call. The static methods HighlightRow,
 * RowPosition and CalculateScaleY turn a row number and bead index into a world position from
 * those anchors. SetupBeads destroys each bead listed in BeadCode.BeadObjects and recreates every
 * row from its current count, so it must run after the game state has been updated. While the
 * component is enabled, each BeadCode.HighlightColumn event creates one highlight object.
 */
using System.Collections.Generic;
using System.Linq;
using Code.UI; 
using TelviTo.Models.NetworkModels.Enums;
using UnityEngine;

namespace Assets.Code.Backgammon
{
    public class BackgammonScene : GameMonoBehaviour
    {
        /// <summary>
        /// Every highlight object made by Highlight is appended here. The list is static, so it is
        /// shared by all instances and outlives any one component.
        /// </summary>
        public static List<GameObject> RowsAllowToMove = new List<GameObject>();
        /// <summary>
        /// Every bead GameObject instantiated by CreateBeadRow is appended here.
        /// </summary>
        public static List<GameObject> Beads = new List<GameObject>();
        /// <summary>
        /// Board anchors filled by PreloadBeadPositions. They are static because the static layout
        /// methods read them. RowPosition and HighlightRow offset the other points from R1, R7, R13
        /// and R19, and use R1 and R6 to measure the gap between points.
        /// </summary>
        private static Transform R1;
        private static Transform R6;
        private static Transform R7;
        private static Transform R13;
        private static Transform R19;
        private static Transform WhiteWaitRow;
        private static Transform BlackWaitRow;
        /// <summary>
        /// The vertical distance from OutColumnDown to OutColumnDown2 is the total height that
        /// CalculateScaleY spreads a crowded stack over.
        /// </summary>
        private static Transform OutColumnDown;
        private static Transform OutColumnDown2;
        private static Transform OutColumnTop;

        public GameObject DiceRollButt;
        private AudioSource audioSource;

        private void Awake()
        {
            PreloadBeadPositions();
        }

        private void Update()
        {
            if (global::Code.GameBase.IsGamePreview)
            {
                // In preview mode the button is hidden on every frame, whatever the dice state.
                DiceRollButt.SetActive(false); 
                return;
            }
            // This check runs every frame, so the button follows changes to the dice and turn
            // state without any event. It shows only when dice can be thrown and the turn colour
            // equals the local player's colour.
            bool show = BackGammon.gameLogic.Dice.IsReadyToThrowDice && BackGammon.gameLogic.TurnColor == BackGammon.MyColor;
            DiceRollButt.SetActive(show);
        }

        private void OnEnable()
        {
            // Highlight is static, so this delegate carries no instance. Removing it in OnDisable
            // keeps a re-enabled scene from adding it a second time, which would create two
            // highlights per event.
            BeadCode.HighlightColumn += Highlight;
        }

        private void OnDisable()
        {
            BeadCode.HighlightColumn -= Highlight;
        }

        private static void PreloadBeadPositions()
        {
            // GameObject.Find returns null when no active object has the name, and reading
            // .transform then throws. Every one of these objects must therefore exist and be
            // active whenever this runs.
            R1 = GameObject.Find("R1").transform;
            R6 = GameObject.Find("R6").transform;
            R7 = GameObject.Find("R7").transform;
            R13 = GameObject.Find("R13").transform;
            R19 = GameObject.Find("R19").transform;
            WhiteWaitRow = GameObject.Find("Out1").transform;
            BlackWaitRow = GameObject.Find("Out2").transform;
            OutColumnDown = GameObject.Find("Rend1").transform;
            OutColumnDown2 = GameObject.Find("Rend1t").transform;
            OutColumnTop = GameObject.Find("Rend2").transform;
        }

        public static void SetupBeads()
        {
            // ToList takes a snapshot, so the loop does not enumerate BeadObjects itself while
            // DestroyMe runs.
            foreach (BeadCode beadCode in BeadCode.BeadObjects.ToList())
            {
                beadCode.DestroyMe();
            }
            // Anchors are read again before any bead is positioned, so the transforms in the
            // current scene are the ones used.
            PreloadBeadPositions();
            // Board rows come first, then the two wait rows and the two out rows. Each row gets
            // its count and colour from gameLogic.
            for (int rowNum = 0; rowNum < NetworkConstants.BACKGAMMON_ROWS_COUNT; rowNum++)
            {
                var beadRow = BackGammon.gameLogic.Beads.GameRows[rowNum];
                CreateBeadRow(rowNum, beadRow.Count, beadRow.Color);
            }
            CreateBeadRow(NetworkConstants.BACKGAMMON_WAIT_ROW_WHITE, BackGammon.gameLogic.Beads.WaitRow[BeadColor.White].Count, BeadColor.White);
            CreateBeadRow(NetworkConstants.BACKGAMMON_WAIT_ROW_BLACK, BackGammon.gameLogic.Beads.WaitRow[BeadColor.Black].Count, BeadColor.Black);
            CreateBeadRow(NetworkConstants.BACKGAMMON_OUT_ROW_WHITE, BackGammon.gameLogic.Beads.OutRow[BeadColor.White].Count, BeadColor.White);
            CreateBeadRow(NetworkConstants.BACKGAMMON_OUT_ROW_BLACK, BackGammon.gameLogic.Beads.OutRow[BeadColor.Black].Count, BeadColor.Black);
        }

        /// <summary>
        /// Returns the highlight spot for a row. Rows 0-11 sit on the lower edge (y = -3.184),
        /// stepping left from R1 or R7, and rows 12-23 sit on the upper edge (y = 3.15), stepping
        /// right from R13 or R19. For example, row 8 takes R7.position, moves x left by pointGap *
        /// 2 and sets y to -3.184. Wait and out rows use their own anchors, and a row that matches
        /// none of the checks returns (0, 0).
        /// </summary>
        public static Vector2 HighlightRow(int rowNum)
        {
            Vector2 position = new Vector2(0, 0);
            // pointGap is the gap between adjacent points, since R1 and R6 are five points apart.
            // For example, R1.x = 5 and R6.x = 0 give pointGap = 1.
            float pointGap = (R1.position.x - R6.position.x) / 5;
            if (rowNum == NetworkConstants.BACKGAMMON_OUT_ROW_BLACK)
            {
                position = OutColumnDown.position;
                position.y = -3.184f;
            }
            if (rowNum == NetworkConstants.BACKGAMMON_OUT_ROW_WHITE)
            {
                position = OutColumnTop.position;
                position.y = 3.15f;

            }
            else if (rowNum == NetworkConstants.BACKGAMMON_WAIT_ROW_BLACK)
            {
                position = BlackWaitRow.position;
            }
            else if (rowNum == NetworkConstants.BACKGAMMON_WAIT_ROW_WHITE)
            {
                position = WhiteWaitRow.position;
            }
            else if (rowNum >= 0 && rowNum < 6)
            {
                position = R1.position;
                // rowNum % 6 is the point's offset inside its quarter, so row 3 lies three gaps
                // left of R1.
                position.x -= pointGap * (rowNum % 6);
                position.y = -3.184f;
            }
            else if (rowNum >= 6 && rowNum < 12)
            {
                position = R7.position;
                position.x -= pointGap * (rowNum % 6);
                position.y = -3.184f;
            }
            else if (rowNum >= 12 && rowNum < 18)
            {
                position = R13.position;
                position.x += pointGap * (rowNum % 6);
                position.y = 3.15f;
            }
            else if (rowNum >= 18 && rowNum < 24)
            {
                position = R19.position;
                position.x += pointGap * (rowNum % 6);
                position.y = 3.15f;
            }
            return position;
        }


        /// <summary>
        /// Instantiates count beads from the Bead prefab and places bead i with RowPosition(rowNum,
        /// i, color). A count of zero creates nothing. Each bead's name joins "B", the row number
        /// and the first letter of the colour name, so row 5 White becomes "B5W".
        /// </summary>
        private static void CreateBeadRow(int rowNum, int count, BeadColor color)
        {
            for (int i = 0; i < count; i++)
            {
                var beadObject = (GameObject)Instantiate(Resources.Load("Prefab/Bead"), RowPosition(rowNum, i, color), Quaternion.identity);
                beadObject.name = "B" + rowNum + color.ToString()[0];

                var beadCode = beadObject.GetComponent<BeadCode>();

                // Row, index and colour are stored on the bead's component, so later code can
                // recompute its place with RowPosition.
                beadCode.Row = rowNum;
                beadCode.Num = i;
                beadCode.Color = color;
                Beads.Add(beadObject);
            }
        }


        /// <summary>
        /// Handler for BeadCode.HighlightColumn. It creates one highlight for targetRow at the
        /// origin, turned 180 degrees about z, and records the dice values that move needs.
        /// </summary>
        private static void Highlight(int targetRow, ushort[] dices)
        {
            var highlightObject = (GameObject)Instantiate(Resources.Load("Prefab/HighLight"), new Vector2(0, 0), Quaternion.identity);
            highlightObject.transform.rotation = Quaternion.Euler(0, 0, 180);
            var hl = highlightObject.GetComponent<highlight>();
            // The list is cleared first so that it ends up holding exactly the given dice values.
            hl.DiceNeed.Clear();
            foreach (var item in dices)
            {
                hl.DiceNeed.Add(item);
            }
            hl.row = targetRow;
            RowsAllowToMove.Add(highlightObject);
        }


        /// <summary>
        /// Returns the world position of bead number num in a row, with the spacing chosen from
        /// that row's current bead count. A NotSet colour returns the zero vector before any row is
        /// read.
        /// </summary>
        public static Vector2 RowPosition(int rowNum, int num, BeadColor color)
        {
            if (color == BeadColor.NotSet) return new Vector2();

            Vector2 position = new Vector2(0, 0);
            float pointGap = (R1.position.x - R6.position.x) / 5;
            float spacing;
            switch (rowNum)
            {
                case NetworkConstants.BACKGAMMON_OUT_ROW_BLACK:
                    spacing = CalculateScaleY(BackGammon.gameLogic.Beads.OutRow[BeadColor.Black].Count);
                    position = OutColumnDown.position;
                    // CalculateScaleY is negative when OutColumnDown2 lies below OutColumnDown.
                    // Abs keeps the black out stack growing upward and the white one downward
                    // either way, while the wait rows below use the signed spacing.
                    position.y += num * System.Math.Abs(spacing);
                    break;
                case NetworkConstants.BACKGAMMON_OUT_ROW_WHITE:
                    spacing = CalculateScaleY(BackGammon.gameLogic.Beads.OutRow[BeadColor.White].Count);
                    position = OutColumnTop.position;
                    position.y -= num * System.Math.Abs(spacing);
                    break;
                case NetworkConstants.BACKGAMMON_WAIT_ROW_BLACK:
                    spacing = CalculateScaleY(BackGammon.gameLogic.Beads.WaitRow[color].Count);
                    position = BlackWaitRow.position;
                    position.y -= num * spacing;
                    break;
                case NetworkConstants.BACKGAMMON_WAIT_ROW_WHITE:
                    spacing = CalculateScaleY(BackGammon.gameLogic.Beads.WaitRow[color].Count);
                    position = WhiteWaitRow.position;
                    position.y += num * spacing;
                    break;
                default:
                    // Board rows 0-11 stack upward from their anchor and rows 12-23 stack
                    // downward. For example, row 14 holding 3 beads gives scaleY 0.78, so bead 2
                    // lands at R13.x + 2 * pointGap and R13.y - 1.56.
                    var scaleY = CalculateScaleY(BackGammon.gameLogic.Beads.GameRows[rowNum].Count);

                    if (rowNum < 18)
                    {
                        if (rowNum < 6)
                        {
                            if (rowNum >= 0)
                            {
                                position = R1.position;
                                position.x -= pointGap * (rowNum % 6);
                                position.y += num * scaleY;
                            }
                            break;
                        }

                        if (rowNum < 12)
                        {
                            position = R7.position;
                            position.x -= pointGap * (rowNum % 6);
                            position.y += num * scaleY;
                            break;
                        }

                        position = R13.position;
                        position.x += pointGap * (rowNum % 6);
                        position.y -= num * scaleY;
                        break;
                    }

                    if (rowNum < NetworkConstants.BACKGAMMON_ROWS_COUNT)
                    {
                        position = R19.position;
                        position.x += pointGap * (rowNum % 6);
                        position.y -= num * scaleY;
                    }
                    break;
            }
            return position;
        }

        /// <summary>
        /// Up to four beads use a fixed 0.78 gap. Above four, the OutColumnDown-to-OutColumnDown2
        /// height is divided by the count, so with a height of 3.0 and six beads each gap is 0.5
        /// and the stack keeps the same total length. A count of zero takes the fixed branch and
        /// never divides.
        /// </summary>
        private static float CalculateScaleY(ushort beadCount)
        {
            float scaleY = 0.78f;
            if (beadCount > 4)
                scaleY = (OutColumnDown2.position.y - OutColumnDown.position.y) / beadCount;
            return scaleY;
        }
    }
}

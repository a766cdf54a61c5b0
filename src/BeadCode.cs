/*
 * Keeps one backgammon piece on screen in step with the shared game logic. Each bead adds itself
 * to a static list on Awake and follows the logic's transfer event to update its Row and Num.
 * Every frame it slides toward the position BackgammonScene.RowPosition gives for that row, index
 * and color, and turns green while its row is selected. Clicking one of your own beads on your
 * turn clears any selection, or raises HighlightColumn once for each move option.
 * GameBase.UpdateParameters runs after every click.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using Assets.Code.Backgammon;
using TelviTo.Models.NetworkModels.Enums;

public class BeadCode : MonoBehaviour
{
    /// <summary>
    /// Receives a reachable target row and the dice it needs. The empty default handler lets the
    /// event be raised even when nothing has subscribed.
    /// </summary>
    public delegate void HighLightColumnDelegate(int targetRow, ushort[] requiredDice);
    public static event HighLightColumnDelegate HighlightColumn = delegate { };
    public TelviTo.Models.NetworkModels.Enums.BeadColor Color;
    [FormerlySerializedAs("SPBlack")]
    public Sprite blackSprite;
    [FormerlySerializedAs("SPWhite")]
    public Sprite whiteSprite;
    public int Row;
    /// <summary>
    /// Index of this bead within its row's stack. It sets the position and the draw order.
    /// </summary>
    public int Num;
    private Renderer rend;
    public SpriteRenderer spriteRenderer;
    public Vector2 targetPosition = new Vector2(0.0f, 0.0f); // Target position

    public bool IsReal = true;
    /// <summary>
    /// Static list shared by all beads. Awake adds to it, and DestroyMe and OnDestroy remove from
    /// it.
    /// </summary>
    public static List<BeadCode> BeadObjects = new List<BeadCode>();
    public List<int> DiceNeed = new List<int>();
    void Awake()
    {
        BeadObjects.Add(this);
    }

    void OnEnable()
    {
        // Removing first keeps a repeated OnEnable from subscribing twice. Removing a handler that
        // is not attached does nothing.
        TelviTo.Models.Games.BackgammonLogic.BeadTransferEvent -= BackGammonBeadTransfer;
        TelviTo.Models.Games.BackgammonLogic.BeadTransferEvent += BackGammonBeadTransfer;
    }

    void OnDisable()
    {
        TelviTo.Models.Games.BackgammonLogic.BeadTransferEvent -= BackGammonBeadTransfer;
    }

    void BackGammonBeadTransfer(int from, int lastBeadNum, int to)
    {
        var toBead = BackGammon.gameLogic.Beads.GameRow(to);
        // Only the bead whose Num matches lastBeadNum in the source row moves, and only if its
        // color matches the destination row's. It takes the destination's count minus one, so with
        // 3 beads there it becomes index 2.
        if (Row == from && Color == toBead.Color && Num == lastBeadNum)
        {
            Debug.Log($"Trasfered From {from} To {to} Last Bead Num {lastBeadNum}");
            this.Row = to;
            this.Num = toBead.Count - 1;
        }
        else if (Row == from || Row == to)
        {
            Debug.Log($"Trasfered Only From {from} To {to}");
        }
    }

    void Start()
    {
        rend = GetComponent<Renderer>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        spriteRenderer.sprite = Color == TelviTo.Models.NetworkModels.Enums.BeadColor.Black ? blackSprite : whiteSprite;
    }

    void OnMouseDown()
    {
        // Non-real beads and preview mode ignore the click, but UpdateParameters still runs below.
        if (this.IsReal && !Code.GameBase.IsGamePreview)
        {
            // Only the player's own pieces on their turn react, and the out rows are excluded from
            // selection.
            if (BackGammon.gameLogic.TurnColor == BackGammon.MyColor && BackGammon.MyColor == Color && Row != NetworkConstants.BACKGAMMON_OUT_ROW_BLACK && Row != NetworkConstants.BACKGAMMON_OUT_ROW_WHITE)
            {
                //if it is owner bead and it is my color
                if (BackGammon.gameLogic.SelectedRow.HasValue)
                {
                    BackGammon.gameLogic.SelectedRow = null;
                    foreach (var item in BackgammonScene.RowsAllowToMove)
                    {
                        Destroy(item);
                    }
                    return;
                }
                else
                {
                    // Before the dice are thrown there is nothing to move, so the selection is
                    // cleared instead.
                    if (BackGammon.gameLogic.Dice.IsReadyToThrowDice)
                    {
                        BackGammon.gameLogic.SelectedRow = null;
                        foreach (var item in BackgammonScene.RowsAllowToMove)
                        {
                            Destroy(item);
                        }
                        return;
                    }

                    // Old markers are removed before new highlights are raised, so only the
                    // current bead's options stay visible.
                    foreach (var item in BackgammonScene.RowsAllowToMove)
                    {
                        Destroy(item);
                    }
                    var rows = BackGammon.gameLogic.ShowAvailableOptions(Row);
                    foreach (var row in rows)
                    {
                        BeadCode.HighlightColumn(row.TargetRow, row.DiceNeed);
                    }
                }
            }
            else
            {
                // A click on an opponent's bead, or outside your turn, drops the current
                // selection.
                BackGammon.gameLogic.SelectedRow = null;
            }
        }
        Code.GameBase.UpdateParameters();
    }
    void Update()
    {
        // A bead higher in the stack draws above the ones below it.
        spriteRenderer.sortingOrder = Num + 1;
        //Set Selection Color 
        if (!this.IsReal)
        {
            Material material = rend.material;
            UnityEngine.Color newColor = UnityEngine.Color.white; // Change alpha (transparency) value as needed
            material.color = UnityEngine.Color.white;
            newColor.a = 0.7f;
            this.spriteRenderer.color = UnityEngine.Color.white;
            material.color = newColor;
        }
        else
        {
            if (BackGammon.gameLogic.SelectedRow == Row)
            {
                rend.material.color = new Color32(0, 255, 0, 255);
            }
            else
            {
                rend.material.color = UnityEngine.Color.white;
            }
        }
        //bead movement
        targetPosition = BackgammonScene.RowPosition(Row, Num, Color);
        Vector3 currentPosition = transform.position;
        // MoveTowards never overshoots the target. At 10 units per second and 60 fps, a bead moves
        // about 0.17 units per frame.
        currentPosition = Vector2.MoveTowards(new Vector2(currentPosition.x, currentPosition.y), targetPosition, 10 * Time.deltaTime);
        transform.position = currentPosition;
    }

    public void DestroyMe()
    {
        TelviTo.Models.Games.BackgammonLogic.BeadTransferEvent -= BackGammonBeadTransfer;
        BeadObjects.Remove(this);
        Destroy(this.gameObject);
    }
    private void OnDestroy()
    {
        BeadObjects.Remove(this);
    }
}

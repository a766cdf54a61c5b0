/*
 * Tracks the dice values of one turn. ThrowDice fills Availables, UseDice and RestoreDice move
 * single values between Availables and Used, and ReadyToThrowDice clears both. The two lists are
 * sent as ushort arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LiteNetLib.Utils;

[Serializable]
public class DicePack : INetSerializable
{
    public List<ushort> Availables = new List<ushort>();

    public List<ushort> Used = new List<ushort>();

    /// <summary>
    /// Reset Dices
    /// </summary>
    public void ReadyToThrowDice()
    {
        Availables.Clear();
        Used.Clear();
    }

    /// <summary>
    /// Check if all dices thrown
    /// </summary>
    public bool AllDone => !Availables.Any() && Used.Any();

    /// <summary>
    /// Check if ready to throw dice
    /// </summary>
    public bool IsReadyToThrowDice => !Availables.Any();

    /// <summary>
    /// Use a dice
    /// </summary>
    /// <param name="dice"></param>
    public void UseDice(ushort dice)
    {
        // List.Remove drops only the first match, so with doubles [4,4,4,4] one call moves a
        // single 4, and a value that is not available is ignored.
        if(Availables.Remove(dice))
        {
            Used.Add(dice);
        }
    }

    /// <summary>
    /// Restore dice
    /// </summary>
    /// <param name="dice"></param>
    public void RestoreDice(ushort dice)
    {
        if (Used.Remove(dice))
        {
            Availables.Add(dice);
        }
    }


    /// <summary>
    /// Generate a pair of random dices
    /// </summary>
    public void ThrowDice()
    {
        // Only Availables is cleared, and Used keeps its values until ReadyToThrowDice.
        Availables.Clear();

        Random r = new Random();
        ushort dice1 = (ushort)r.Next(1, 7);

        r = new Random(r.Next(2000));
        ushort dice2 = (ushort)r.Next(1, 7);
        // On matching dice, a draw of 0 to 9 decides the result. Below 3 the double stands as four
        // dice; otherwise the second die is drawn again from a generator seeded with 20 plus that
        // draw, and only a second match gives four dice.
        if (dice1 == dice2)
        {
            var tr = r.Next(10);
            if (tr < 3)
            {
                Availables = new List<ushort> { dice1, dice1, dice1, dice1 };
                return;
            }

            r = new Random(20 + tr);
            dice2 = (ushort)r.Next(1, 7);
            if (dice1 == dice2)
            {
                Availables = new List<ushort> { dice1, dice1, dice1, dice1 };
                return;
            }

            Availables = new List<ushort> { dice1, dice2 };
            return;
        }

        Availables = new List<ushort> { dice1, dice2 };
    }

    public void Serialize(NetDataWriter writer)
    {
        // Availables is written before Used, and Deserialize reads them back in that order.
        writer.PutArray(Availables.ToArray());
        writer.PutArray(Used.ToArray());
    }

    public void Deserialize(NetDataReader reader)
    {
        Availables = reader.GetUShortArray().ToList();
        Used = reader.GetUShortArray().ToList();
    }

    public override string ToString()
    {
        return $"Availables: [{string.Join(", ", Availables)}], Used: [{string.Join(", ", Used)}]";
    }
}

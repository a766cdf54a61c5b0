/*
 * Describes a new-game form: a selected game, three titled dropdown lists (count, type, time) each
 * with a selected index, and a price with max, min and step. It crosses the network through
 * INetSerializable, and the wire layout groups values by kind rather than by property order: the
 * game, the three titles, the three count-prefixed option lists, the selected indices, then the
 * four price values. Deserialize must read exactly what Serialize wrote, including the indices
 * that are present only for non-empty lists.
 */
using System.Collections.Generic;
using System.Text;
using LiteNetLib.Utils;

namespace TelviTo.Models.NetworkModels
{
    public class NewGameConfig : INetSerializable
    {
        public string SelectedGame { get; set; }

        public string GameCountTitle { get; set; }
        /// <summary>
        /// Lists start empty and Deserialize appends to them, so deserializing into a reused
        /// instance keeps the old options ahead of the new ones.
        /// </summary>
        public List<DropdownOption> GameCountOptions { get; set; } = new();
        public int SelectedGameCountOption { get; set; }

        public string GameTypeTitle { get; set; }
        public List<DropdownOption> GameTypeOptions { get; set; } = new();
        public int SelectedGameTypeOption { get; set; }
        public string GameTimeTitle { get; set; }

        public List<DropdownOption> GameTimeOptions { get; set; } = new();
        public int SelectedGameTimeOption { get; set; }

        public long GamePrice { get; set; }
        /// <summary>
        /// These defaults last only until Deserialize, which overwrites all four price values from
        /// the stream.
        /// </summary>
        public int GamePriceMax { get; set; } = 2000000;
        public int GamePriceMin { get; set; } = 10000;
        public int GamePriceStep { get; set; } = 10000;

        public void Deserialize(NetDataReader reader)
        {
            SelectedGame = reader.GetString();

            GameCountTitle = reader.GetString();
            GameTypeTitle = reader.GetString();
            GameTimeTitle = reader.GetString();

            // Each list arrives as an int count followed by that many DropdownOption records;
            // reader.Get builds each one with the factory lambda and has it read itself, and a
            // zero or negative count adds nothing.
            var gameCountOptionsLength = reader.GetInt();
            for (var i = 0; i < gameCountOptionsLength; i++)
                GameCountOptions.Add(reader.Get(() => new DropdownOption()));
            
            var gameTypeOptionsLength = reader.GetInt();
            for (var i = 0; i < gameTypeOptionsLength; i++)
                GameTypeOptions.Add(reader.Get(() => new DropdownOption()));
            
            var gameTimeOptionsLength = reader.GetInt();
            for (var i = 0; i < gameTimeOptionsLength; i++)
                GameTimeOptions.Add(reader.Get(() => new DropdownOption()));

            // A selected index is read only when its list is non-empty, matching the writer.
            if (gameCountOptionsLength > 0)
                SelectedGameCountOption = reader.GetInt();
            // Example: with 3 count options, 0 type options and 2 time options, two ints follow
            // the lists, first the count index and then the time index, and SelectedGameTypeOption
            // keeps whatever value it already had.
            if (gameTypeOptionsLength > 0)
                SelectedGameTypeOption = reader.GetInt();
            if (gameTimeOptionsLength > 0)
                SelectedGameTimeOption = reader.GetInt();

            // The price is a long while max, min and step are ints, matching the widths Serialize
            // writes.
            GamePrice = reader.GetLong();
            GamePriceMax = reader.GetInt();
            GamePriceMin = reader.GetInt();
            GamePriceStep = reader.GetInt();
        }

        public void Serialize(NetDataWriter writer)
        {
            writer.Put(SelectedGame);

            writer.Put(GameCountTitle);
            writer.Put(GameTypeTitle);
            writer.Put(GameTimeTitle);

            // Counts go out as int to match GetInt on the read side; a list set to null makes
            // Count throw here.
            writer.Put(GameCountOptions.Count);
            foreach (var gameListOption in GameCountOptions)
                writer.Put(gameListOption);
            
            writer.Put(GameTypeOptions.Count);
            foreach (var gameListOption in GameTypeOptions)
                writer.Put(gameListOption);
            
            writer.Put(GameTimeOptions.Count);
            foreach (var gameListOption in GameTimeOptions)
                writer.Put(gameListOption);

            // The index is written whenever its list is non-empty, as Deserialize reads it, even
            // when it is -1 or past the end.
            if(GameCountOptions.Count > 0)
                writer.Put(SelectedGameCountOption);
            if(GameTypeOptions.Count > 0)
                writer.Put(SelectedGameTypeOption);
            if(GameTimeOptions.Count > 0)
                writer.Put(SelectedGameTimeOption);

            // The four price values close the stream in the same order Deserialize reads them.
            writer.Put(GamePrice);
            writer.Put(GamePriceMax);
            writer.Put(GamePriceMin);
            writer.Put(GamePriceStep);
        }

        /// <summary>
        /// Option lines rely on DropdownOption's own ToString, and each selected index is printed
        /// even when its list is empty and the index was never sent.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();

            sb.AppendLine("Selected Game: " + SelectedGame);

            sb.AppendLine("Game Count Title: " + GameCountTitle);
            sb.AppendLine("Game Count Options:");
            foreach (var option in GameCountOptions)
                sb.AppendLine("  Option: " + option);
            sb.AppendLine("Selected Game Count Option: " + SelectedGameCountOption);

            sb.AppendLine("Game Type Title: " + GameTypeTitle);
            sb.AppendLine("Game Type Options:");
            foreach (var option in GameTypeOptions)
                sb.AppendLine("  Option: " + option);
            sb.AppendLine("Selected Game Type Option: " + SelectedGameTypeOption);

            sb.AppendLine("Game Time Title: " + GameTimeTitle);
            sb.AppendLine("Game Time Options:");
            foreach (var option in GameTimeOptions)
                sb.AppendLine("  Option: " + option);
            sb.AppendLine("Selected Game Time Option: " + SelectedGameTimeOption);

            sb.AppendLine("Game Price: " + GamePrice);
            sb.AppendLine("Game Price Max: " + GamePriceMax);
            sb.AppendLine("Game Price Min: " + GamePriceMin);
            sb.AppendLine("Game Price Step: " + GamePriceStep);

            return sb.ToString();
        }
    }
}

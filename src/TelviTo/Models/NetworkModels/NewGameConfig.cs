using System.Collections.Generic;
using System.Text;
using LiteNetLib.Utils;

namespace TelviTo.Models.NetworkModels
{
    /// <summary>
    /// Wire layout is strings, then the three option lists, then the selected indexes, then price
    /// fields; Serialize and Deserialize must keep this exact order.
    /// </summary>
    public class NewGameConfig : INetSerializable
    {
        public string SelectedGame { get; set; }

        public string GameCountTitle { get; set; }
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
        /// Defaults apply only until Deserialize overwrites them from the packet.
        /// </summary>
        public int GamePriceMax { get; set; } = 2000000;
        public int GamePriceMin { get; set; } = 10000;
        public int GamePriceStep { get; set; } = 10000;

        public void Deserialize(NetDataReader e)
        {
            SelectedGame = e.GetString();

            GameCountTitle = e.GetString();
            GameTypeTitle = e.GetString();
            GameTimeTitle = e.GetString();

            // Each list is read as a count followed by that many options; a count of zero reads no
            // options.
            var gameCountOptionsLength = e.GetInt();
            for (var i = 0; i < gameCountOptionsLength; i++)
                GameCountOptions.Add(e.Get(() => new DropdownOption()));
            
            var gameTypeOptionsLength = e.GetInt();
            for (var i = 0; i < gameTypeOptionsLength; i++)
                GameTypeOptions.Add(e.Get(() => new DropdownOption()));
            
            var gameTimeOptionsLength = e.GetInt();
            for (var i = 0; i < gameTimeOptionsLength; i++)
                GameTimeOptions.Add(e.Get(() => new DropdownOption()));

            // A selected index is read only when its list is non-empty, matching the writer.
            if (gameCountOptionsLength > 0)
                SelectedGameCountOption = e.GetInt();
            if (gameTypeOptionsLength > 0)
                SelectedGameTypeOption = e.GetInt();
            if (gameTimeOptionsLength > 0)
                SelectedGameTimeOption = e.GetInt();

            // Price is a long, but the max, min and step are ints, so they must be read with the
            // same widths they are written with.
            GamePrice = e.GetLong();
            GamePriceMax = e.GetInt();
            GamePriceMin = e.GetInt();
            GamePriceStep = e.GetInt();
        }

        public void Serialize(NetDataWriter e)
        {
            e.Put(SelectedGame);

            e.Put(GameCountTitle);
            e.Put(GameTypeTitle);
            e.Put(GameTimeTitle);

            e.Put(GameCountOptions.Count);
            foreach (var gameListOption in GameCountOptions)
                e.Put(gameListOption);
            
            e.Put(GameTypeOptions.Count);
            foreach (var gameListOption in GameTypeOptions)
                e.Put(gameListOption);
            
            e.Put(GameTimeOptions.Count);
            foreach (var gameListOption in GameTimeOptions)
                e.Put(gameListOption);

            // The index is written whenever its list is non-empty, as Deserialize reads it, even
            // when it is -1 or past the end.
            if(GameCountOptions.Count > 0)
                e.Put(SelectedGameCountOption);
            if(GameTypeOptions.Count > 0)
                e.Put(SelectedGameTypeOption);
            if(GameTimeOptions.Count > 0)
                e.Put(SelectedGameTimeOption);

            e.Put(GamePrice);
            e.Put(GamePriceMax);
            e.Put(GamePriceMin);
            e.Put(GamePriceStep);
        }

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

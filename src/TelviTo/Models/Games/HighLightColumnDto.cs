/*
 * Serializable data holder for one int row number and an array of ushort values.
 */
using System;

namespace TelviTo.Models.Games
{
    [Serializable]
    public class HighLightColumnDto
    {
        public int TargetRow { get; set; }
        public ushort[] DiceNeed { get; set; }
    }
}

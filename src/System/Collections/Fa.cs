/*
 * Formats a decimal as a short money string. Values below 1000 print as whole numbers. Larger ones
 * are scaled to thousands, millions or billions, cut to one decimal place rather than rounded, and
 * given a K, M or B suffix, with any minus sign kept in front.
 */
namespace System.Collections
{
    public static class Fa
    {
        public static string NumberToMoney(this decimal number)
        {
            if (number == 0)
                return "0";

            decimal absoluteNumber = Math.Abs(number);
            string minusSign = number < 0 ? "-" : "";

            if (absoluteNumber < 1000)
                return minusSign + absoluteNumber.ToString("0");

            // The cast applies to the logarithm before the integer division. So 1,234,567 gives
            // (int)6.09 = 6, then 6 / 3 = 2, which selects M; values of 10^12 and above give 4 and
            // throw in the switch.
            int suffixIndex = (int)Math.Log10(Convert.ToDouble(absoluteNumber)) / 3;
            decimal shortNumber = absoluteNumber / (decimal)Math.Pow(10, suffixIndex * 3);

            string suffix;

            switch (suffixIndex)
            {
                case 1:
                    suffix = "K";
                    break;
                case 2:
                    suffix = "M";
                    break;
                case 3:
                    suffix = "B";
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(number), "Number is too large to represent");
            }

            int decimalPlaces = GetDecimalPlaces(shortNumber);
            // This truncates rather than rounds: 1.2399 with one place becomes Floor(12.399) / 10
            // = 1.2.
            decimal wideNumber = Math.Floor(shortNumber * (decimal)Math.Pow(10, decimalPlaces)) / (decimal)Math.Pow(10, decimalPlaces);

            // If the truncated value reaches 1000, it moves up one suffix, from K to M or from M
            // to B, and is cut again.
            if (wideNumber >= 1000)
            {
                suffixIndex++;
                shortNumber /= 1000;
                wideNumber = Math.Floor(shortNumber * (decimal)Math.Pow(10, GetDecimalPlaces(shortNumber))) / (decimal)Math.Pow(10, GetDecimalPlaces(shortNumber));

                suffix = suffixIndex switch
                {
                    2 => "M",
                    3 => "B",
                    _ => throw new ArgumentOutOfRangeException(nameof(number), "Number is too large to represent"),
                };
            }

            // Drops a trailing zero and the culture's decimal separator, so 25.0 prints as 25K.
            string suffixedNumber = wideNumber.ToString($"F{GetDecimalPlaces(wideNumber)}").TrimEnd('0').TrimEnd(Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator.ToCharArray());

            return minusSign + suffixedNumber + suffix;
        }

        private static int GetDecimalPlaces(decimal number)
        {
            return 1;
        }
    }
}

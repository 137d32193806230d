/*
 * Converts a wall-clock time given in some time zone into UTC. The int overload maps a numeric
 * zone code to a Windows time zone id through GetTimeZoneKey and looks that zone up. When the code
 * is unknown or the lookup fails, it falls back to the machine's local zone. The other overload
 * takes the zone directly. Both reset the value's Kind before converting, so the date is read
 * purely as a time in the source zone, whatever Kind the caller passed.
 */
using System;

namespace JalvaTec.Core.Date
{
    public static class DateTimeHelper
    {
        /// <summary>
        /// Este método se aplica à data passada, baseada no timeZoneID passado, e retorna a data no fuso
        /// horário UTC.
        /// </summary>
        /// <param name="dateTime">Data a ser retornada no documento UTC.</param>
        /// <param name="timeZoneID">Fuso Horário da data a ser convertida.</param>
        /// <returns>Data convertida no fuso horário UTC.</returns>
        public static DateTime ToUTC(DateTime dateTime, int timeZoneID)
        {
            // Declared outside the try so the catch can assign the fallback and the conversion
            // below can use whichever zone was chosen.
            TimeZoneInfo timeZone;
            try
            {
                // Kind must be Unspecified: the conversion throws ArgumentException for a Local
                // value with a non-local source zone, or a Utc value with a non-UTC one. The clock
                // numbers are kept and only reinterpreted as source-zone time.
                dateTime = DateTime.SpecifyKind(dateTime, DateTimeKind.Unspecified);
                // Codes outside 1 to 107 give "Unknown", which is not a system zone id, so
                // FindSystemTimeZoneById throws and control passes to the catch.
                timeZone = TimeZoneInfo.FindSystemTimeZoneById(GetTimeZoneKey(timeZoneID));
            }
            catch 
            {
                // Any failure here, including a zone id missing on this machine, silently treats
                // the input as local time; the caller gets no sign that the code was ignored.
                timeZone = TimeZoneInfo.Local;
            }
            
            // The source zone is looked up again by its id, and the target is the system zone with
            // id "UTC". Example with code 72 (India Standard Time, UTC+05:30): 10:00 becomes 04:30
            // the same day. A time inside a daylight-saving gap of the source zone is invalid and
            // makes this call throw, outside the try, so it reaches the caller.
            return TimeZoneInfo.ConvertTimeBySystemTimeZoneId(dateTime, timeZone.Id, "UTC");
        }

        /// <summary>
        /// Este método se aplica à data passada, baseada no timeZoneInfo passado, e retorna a data no fuso
        /// horário UTC.
        /// </summary>
        /// <param name="dateTime">Data a ser retornada no documento UTC.</param>
        /// <param name="timeZoneInfo">TimeZone da data a ser convertida.</param>
        /// <returns>Data convertida no fuso horário UTC.</returns>
        public static DateTime ToUTC(DateTime dateTime, TimeZoneInfo timeZoneInfo)
        {
            // Same Kind reset as in the int overload; there is no fallback here, so a null
            // timeZoneInfo throws at .Id below.
            dateTime = DateTime.SpecifyKind(dateTime, DateTimeKind.Unspecified);
            // Only the Id of the given zone is used, so it must name a zone known to the system or
            // TimeZoneNotFoundException reaches the caller; a zone built in code is not converted
            // by its own rules.
            return TimeZoneInfo.ConvertTimeBySystemTimeZoneId(dateTime, timeZoneInfo.Id, "UTC");
        }

        /// <summary>
        /// Maps the numeric code passed to ToUTC to a Windows time zone id; the table is
        /// positional, so changing a case changes the zone for every caller passing that code.
        /// </summary>
        private static string GetTimeZoneKey(int timeZoneID)
        {
            switch (timeZoneID)
            {
                case 1: return "Dateline Standard Time";
                case 2: return "UTC-11";
                case 3: return "Hawaiian Standard Time";
                case 4: return "Alaskan Standard Time";
                case 5: return "Pacific Standard Time (Mexico)";
                case 6: return "Pacific Standard Time";
                case 7: return "US Mountain Standard Time";
                case 8: return "Mountain Standard Time (Mexico)";
                case 9: return "Mountain Standard Time";
                case 10: return "Central America Standard Time";
                case 11: return "Central Standard Time (Mexico)";
                case 12: return "Central Standard Time";
                case 13: return "Canada Central Standard Time";
                case 14: return "SA Pacific Standard Time";
                case 15: return "Eastern Standard Time";
                case 16: return "US Eastern Standard Time";
                case 17: return "Venezuela Standard Time";
                case 18: return "Paraguay Standard Time";
                case 19: return "Central Brazilian Standard Time";
                case 20: return "SA Western Standard Time";
                case 21: return "Atlantic Standard Time";
                case 22: return "Pacific SA Standard Time";
                case 23: return "Newfoundland Standard Time";
                case 24: return "E. South America Standard Time";
                case 25: return "Argentina Standard Time";
                case 26: return "SA Eastern Standard Time";
                case 27: return "Greenland Standard Time";
                case 28: return "Montevideo Standard Time";
                case 29: return "Bahia Standard Time";
                case 30: return "Mid-Atlantic Standard Time";
                case 31: return "UTC-02";
                case 32: return "Azores Standard Time";
                case 33: return "Cape Verde Standard Time";
                case 34: return "Morocco Standard Time";
                case 35: return "GMT Standard Time";
                case 36: return "Greenwich Standard Time";
                // Code 37 maps to UTC itself, so ToUTC returns the same clock time.
                case 37: return "UTC";
                case 38: return "W. Europe Standard Time";
                case 39: return "Central Europe Standard Time";
                case 40: return "Romance Standard Time";
                case 41: return "W. Central Africa Standard Time";
                case 42: return "Central European Standard Time";
                case 43: return "Namibia Standard Time";
                case 44: return "Jordan Standard Time";
                case 45: return "GTB Standard Time";
                case 46: return "Middle East Standard Time";
                case 47: return "Egypt Standard Time";
                case 48: return "Kaliningrad Standard Time";
                case 49: return "Syria Standard Time";
                case 50: return "South Africa Standard Time";
                case 51: return "FLE Standard Time";
                case 52: return "Turkey Standard Time";
                case 53: return "Israel Standard Time";
                case 54: return "E. Europe Standard Time";
                case 55: return "Libya Standard Time";
                case 56: return "Arabic Standard Time";
                case 57: return "Arab Standard Time";
                case 58: return "Belarus Standard Time";
                case 59: return "Russian Standard Time";
                case 60: return "E. Africa Standard Time";
                case 61: return "Iran Standard Time";
                case 62: return "Arabian Standard Time";
                case 63: return "Azerbaijan Standard Time";
                case 64: return "Caucasus Standard Time";
                case 65: return "Russia Time Zone 3";
                case 66: return "Mauritius Standard Time";
                case 67: return "Georgian Standard Time";
                case 68: return "Afghanistan Standard Time";
                case 69: return "West Asia Standard Time";
                case 70: return "Ekaterinburg Standard Time";
                case 71: return "Pakistan Standard Time";
                case 72: return "India Standard Time";
                case 73: return "Sri Lanka Standard Time";
                case 74: return "Nepal Standard Time";
                case 75: return "Central Asia Standard Time";
                case 76: return "Bangladesh Standard Time";
                case 77: return "N. Central Asia Standard Time";
                case 78: return "Myanmar Standard Time";
                case 79: return "SE Asia Standard Time";
                case 80: return "North Asia Standard Time";
                case 81: return "North Asia East Standard Time";
                case 82: return "Singapore Standard Time";
                case 83: return "China Standard Time";
                case 84: return "W. Australia Standard Time";
                case 85: return "Taipei Standard Time";
                case 86: return "Ulaanbaatar Standard Time";
                case 87: return "Tokyo Standard Time";
                case 88: return "Korea Standard Time";
                case 89: return "Yakutsk Standard Time";
                case 90: return "Cen. Australia Standard Time";
                case 91: return "AUS Central Standard Time";
                case 92: return "E. Australia Standard Time";
                case 93: return "AUS Eastern Standard Time";
                case 94: return "West Pacific Standard Time";
                case 95: return "Tasmania Standard Time";
                case 96: return "Magadan Standard Time";
                case 97: return "Vladivostok Standard Time";
                case 98: return "Russia Time Zone 10";
                case 99: return "Central Pacific Standard Time";
                case 100: return "Russia Time Zone 11";
                case 101: return "New Zealand Standard Time";
                case 102: return "Fiji Standard Time";
                case 103: return "Kamchatka Standard Time";
                case 104: return "UTC+12";
                case 105: return "Tonga Standard Time";
                case 106: return "Samoa Standard Time";
                case 107: return "Line Islands Standard Time";
                // Every code not listed, including 0 and negatives, lands here; ToUTC relies on
                // this string failing the zone lookup to reach its local-time fallback.
                default: return "Unknown";
            }
        }
    }
}

/*
 * Defines the base for resource readers: both GetString methods parse a small expression of quoted
 * literals, resource keys and positional parameters, calling the subclass's ReadResource only for
 * keys and joining the pieces in order. The culture-less GetString passes a null culture, leaving
 * the choice to the subclass; the other overload passes its culture through unchanged. Subclasses
 * also report whether a culture has resources and release their lookup state in Dispose, which the
 * finalizer calls too.
 */
using System;
using System.Globalization;

namespace JalvaTec.Core.Globalization
{
    /// <version>2.5.15</version>
    /// <stereotype>assember</stereotype>
    public abstract class ResourceReader : IDisposable
    {
        /// <summary>
        /// Syntax: parts joined by '+'; a part in single quotes is literal, otherwise a key;
        /// "key,'a','b'" replaces {1} and {2} with a and b. E.g. "Hello + ', ' + Name" joins three
        /// parts.
        /// </summary>
        public string GetString(string resourceString)
        {
            // The fast path needs both '+' and ',' to be absent; a single comma sends even a plain
            // key through the parsing loop below.
            if (resourceString.IndexOf('+') < 0 && resourceString.IndexOf(',') < 0)
            {
                resourceString = resourceString.Trim();
                if (resourceString.StartsWith("'"))
                {
                    // Assumes a closing quote: "'abc'" gives "abc".
                    return resourceString.Substring(1, resourceString.Length - 2);
                }
                // A null culture is passed; ManagerReader maps null to the current UI culture, and
                // SatelliteAssemblyReader hands null to ResourceManager, which then uses the
                // current UI culture.
                return ReadResource(resourceString, null);
            }

            System.Text.StringBuilder retorno = new System.Text.StringBuilder();
            // The split ignores quotes, so a literal or parameter value cannot contain '+'.
            string[] split = resourceString.Split('+');

            for (int i = 0; i < split.Length; i++)
            {
                split[i] = split[i].Trim();
                string currentResourceString;
                // For a quoted part, the comma search starts after the closing quote, so a comma
                // inside the literal is not taken as the separator; in "'a,b','x'" the search
                // starts at index 5 and finds the comma there.
                int positionOfComma = split[i].IndexOf(',', split[i].StartsWith("'") ? split[i].IndexOf('\'', 1) + 1 : 0);
                if (positionOfComma == -1)
                {
                    if (split[i].StartsWith("'"))
                    {
                        currentResourceString = split[i].Substring(1, split[i].Length - 2);
                    }
                    else
                    {
                        currentResourceString = ReadResource(split[i], null);
                    }
                }
                else
                {
                    // The text before the comma is the template, which may itself be a literal or
                    // a key.
                    currentResourceString = split[i].Substring(0, positionOfComma).Trim();
                    if (currentResourceString.StartsWith("'"))
                    {
                        currentResourceString = currentResourceString.Substring(1, currentResourceString.Length - 2);
                    }
                    else
                    {
                        currentResourceString = ReadResource(currentResourceString, null);
                    }
                    // Skips the comma and opening quote and drops the last quote; "','" between
                    // values becomes character 167 as a split marker, so parameter values must not
                    // contain that character.
                    string[] parameters = split[i].Substring(positionOfComma + 2, split[i].Length - (positionOfComma + 3)).Replace("','", Convert.ToChar(167).ToString()).Split(Convert.ToChar(167));
                    // Placeholders count from 1: "Msg,'x','y'" gives comma at 3, Substring(5, 5)
                    // is "x','y", split into x and y for {1} and {2}; the offsets assume the quote
                    // directly follows the comma.
                    for (int j = 0; j < parameters.Length; j++)
                    {
                        currentResourceString = currentResourceString.Replace("{" + (j + 1) + "}", parameters[j]);
                    }
                }
                // Parts are joined with no separator, so any spacing must come from literals.
                retorno.Append(currentResourceString);
            }
            return retorno.ToString();
        }

        /// <summary>
        /// Same parsing as the overload above, but the caller's culture, possibly null, goes to
        /// every ReadResource call.
        /// </summary>
        public string GetString(string resourceString, CultureInfo culture)
        {
            if (resourceString.IndexOf('+') < 0 && resourceString.IndexOf(',') < 0)
            {
                resourceString = resourceString.Trim();
                if (resourceString.StartsWith("'"))
                {
                    return resourceString.Substring(1, resourceString.Length - 2);
                }
                return ReadResource(resourceString, culture);
            }

            System.Text.StringBuilder retorno = new System.Text.StringBuilder();
            string[] split = resourceString.Split('+');

            for (int i = 0; i < split.Length; i++)
            {
                split[i] = split[i].Trim();
                string currentResourceString;
                int positionOfComma = split[i].IndexOf(',', split[i].StartsWith("'") ? split[i].IndexOf('\'', 1) + 1 : 0);
                if (positionOfComma == -1)
                {
                    if (split[i].StartsWith("'"))
                    {
                        currentResourceString = split[i].Substring(1, split[i].Length - 2);
                    }
                    else
                    {
                        currentResourceString = ReadResource(split[i], culture);
                    }
                }
                else
                {
                    currentResourceString = split[i].Substring(0, positionOfComma).Trim();
                    if (currentResourceString.StartsWith("'"))
                    {
                        currentResourceString = currentResourceString.Substring(1, currentResourceString.Length - 2);
                    }
                    else
                    {
                        currentResourceString = ReadResource(currentResourceString, culture);
                    }
                    string[] parameters = split[i].Substring(positionOfComma + 2, split[i].Length - (positionOfComma + 3)).Replace("','", Convert.ToChar(167).ToString()).Split(Convert.ToChar(167));
                    for (int j = 0; j < parameters.Length; j++)
                    {
                        currentResourceString = currentResourceString.Replace("{" + (j + 1) + "}", parameters[j]);
                    }
                }
                retorno.Append(currentResourceString);
            }
            return retorno.ToString();
        }

        /// <summary>
        /// GetString never calls this overload; the subclasses here forward it with the current UI
        /// culture or null.
        /// </summary>
        protected abstract string ReadResource(string resourceKey);

        protected abstract string ReadResource(string resourceKey, CultureInfo culture);

        /// <summary>
        /// The HTTP module uses this to accept a browser language; returning false makes it fall
        /// back to the stored settings.
        /// </summary>
        public abstract bool ExistCulture(CultureInfo culture);

        /// <summary>
        /// The finalizer calls Dispose, so Dispose may run more than once and on a finalizer
        /// thread.
        /// </summary>
        ~ResourceReader()
        {
            Dispose();
        }

        public abstract void Dispose();
    }
}

/*
 * Formatting contract that turns dates, text, booleans, GUIDs and name-value pairs into strings,
 * with format-string and joining helpers.
 */
using System;

namespace App.DataServices
{
    public interface IFormatter
    {
        /// <summary>
        /// withTime defaults to true, so a call passing only a date includes the time part.
        /// </summary>
        string FormatDateValue(DateTime value, bool withTime = true);

        string FormatText(string value);

        string FormatBool(bool value);

        string FormatGuid(Guid value);

        string FormatRange(string columnName, string op, DateTime value);

        string FormatPair(string name, string value);

        string FormatValue(string name, object value);

        /// <summary>
        /// The params helpers accept separate arguments; a call with only the format passes an
        /// empty array.
        /// </summary>
        string FormatArgs(string format, params object[] args);

        string FormatStrings(string format, params string[] values);

        string FormatNames(string format, params string[] names);

        string FormatObjects(string format, params object[] values);

        string JoinStrings(params string[] values);

        string JoinAll(params string[] values);

        string FormatFlag(string value, bool flag);

        string FormatList(string[] values, bool flag);
    }
}

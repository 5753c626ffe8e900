/*
 * Typed reading and binding helpers for SQLitePCL statements. GetValue reads a column by index or
 * by name and dispatches on T to the matching text, integer, float or blob accessor. BindAll binds
 * values to positional parameters through BindParameter, which turns each CLR type into one of
 * those storage forms. Reads undo the writes: bools become 1 or 0, TimeSpans become ticks, enums
 * become integers, Guids become text, and dates become text unless the ticks flag is passed.
 */
using System;
using System.Globalization;
using SQLitePCL;

namespace Selvenor.Smartscan.Extensions
{
    public static class SQLitePCLExtensions
    {
        /// <summary>
        /// Reads a column by zero-based index. Only non-nullable T is matched here, so int? on a
        /// non-NULL column reaches the final throw.
        /// </summary>
        public static T GetValue<T>(this ISQLiteStatement statement, int index, bool storeDateTimeAsTicks = false)
        {
            var type = typeof(T);
            var fieldType = statement.DataType(index);

            // A NULL column returns default(T) before T is checked, giving null for reference and
            // nullable types and zero or false for value types.
            if (fieldType == SQLiteType.Null) { return default(T); }
            // Integer, real and blob columns with T as string come back through GetText.
            if (type == typeof(string)) { return (T)Convert.ChangeType(statement.GetText(index), type); }
            // GetInteger gives a 64-bit value, and Convert.ChangeType throws OverflowException if
            // it lies outside the int range.
            if (type == typeof(int)) { return (T)Convert.ChangeType(statement.GetInteger(index), type); }
            // Only exactly 1 reads as true, so 2 or -1 read as false.
            if (type == typeof(bool)) { return (T)Convert.ChangeType(statement.GetInteger(index) == 1, type); }
            if (type == typeof(double)) { return (T)Convert.ChangeType(statement.GetFloat(index), type); }
            if (type == typeof(float)) { return (T)Convert.ChangeType(statement.GetFloat(index), type); }
            // A count of ticks becomes a duration; for example, 600000000 ticks of 100 ns each is
            // 60 seconds.
            if (type == typeof(TimeSpan)) { return (T)Convert.ChangeType(new TimeSpan(statement.GetInteger(index)), type); }
            if (type == typeof(DateTime))
            {
                // A DateTime built from ticks has Kind Unspecified.
                if (storeDateTimeAsTicks) { return (T)Convert.ChangeType(new DateTime(statement.GetInteger(index)), type); }
                var text = statement.GetText(index);
                // Text is parsed with the invariant culture, as BindAll writes it.
                return (T)Convert.ChangeType(DateTime.Parse(text, CultureInfo.InvariantCulture), type);
            }
            // Read as ticks with a zero offset, or as the text that BindAll writes.
            if (type == typeof(DateTimeOffset))
            {
                if (storeDateTimeAsTicks) { return (T)Convert.ChangeType(new DateTimeOffset(statement.GetInteger(index), TimeSpan.Zero), type); }
                return (T)Convert.ChangeType(DateTimeOffset.Parse(statement.GetText(index), CultureInfo.InvariantCulture), type);
            }
            // The integer becomes an enum value without being checked against the defined members.
            if (type.IsEnum) { return (T)Enum.ToObject(type, statement.GetInteger(index)); }
            if (type == typeof(long)) { return (T)Convert.ChangeType(statement.GetInteger(index), type); }
            if (type == typeof(uint)) { return (T)Convert.ChangeType(statement.GetInteger(index), type); }
            // A decimal passes through the double from GetFloat, so it keeps only double
            // precision.
            if (type == typeof(decimal)) { return (T)Convert.ChangeType(statement.GetFloat(index), type); }
            if (type == typeof(byte)) { return (T)Convert.ChangeType(statement.GetInteger(index), type); }
            if (type == typeof(ushort)) { return (T)Convert.ChangeType(statement.GetInteger(index), type); }
            if (type == typeof(short)) { return (T)Convert.ChangeType(statement.GetInteger(index), type); }
            if (type == typeof(sbyte)) { return (T)Convert.ChangeType(statement.GetInteger(index), type); }
            if (type == typeof(byte[])) { return (T)Convert.ChangeType(statement.GetBlob(index), type); }
            if (type == typeof(Guid))
            {
                var text = statement.GetText(index);
                // Text that is not a valid Guid throws a FormatException.
                return (T)Convert.ChangeType(new Guid(text), type);
            }
            // Types with no branch above end here, for example char or any nullable type.
            throw new NotSupportedException("Don't know how to read " + type);
        }

        /// <summary>
        /// Reads a column by name and, unlike the index overload, also accepts nullable T for most
        /// value types. The (T)(object) casts work for both forms because a boxed int unboxes to
        /// either int or int?.
        /// </summary>
        public static T GetValue<T>(this ISQLiteStatement statement, string name, bool storeDateTimeAsTicks = false)
        {
            var type = typeof(T);
            var fieldType = statement.DataType(name);

            if (fieldType == SQLiteType.Null) { return default(T); }
            if (type == typeof(string)) { return (T)Convert.ChangeType(statement.GetText(name), type); }
            // Convert.ToInt32 throws OverflowException when the 64-bit value falls outside the int
            // range.
            if (type == typeof(int) || type == typeof(int?)) { return (T)(object)Convert.ToInt32(statement.GetInteger(name)); }
            if (type == typeof(Guid) || type == typeof(Guid?))
            {
                var text = statement.GetText(name);
                return (T)(object)new Guid(text);
            }
            if (type == typeof(DateTime) || type == typeof(DateTime?))
            {
                // Text is the default, matching what BindAll writes when it is not storing ticks.
                if (!storeDateTimeAsTicks) { return (T)(object)DateTime.Parse(statement.GetText(name), CultureInfo.InvariantCulture); }
                return (T)(object)new DateTime(statement.GetInteger(name));
            }
            // Parsed from text, as the index-based overload does unless it reads ticks.
            if (type == typeof(DateTimeOffset) || type == typeof(DateTimeOffset?)) { return (T)(object)DateTimeOffset.Parse(statement.GetText(name), CultureInfo.InvariantCulture); }
            // As in the index overload, only 1 reads as true.
            if (type == typeof(bool) || type == typeof(bool?)) { return (T)(object)(statement.GetInteger(name) == 1); }
            if (type == typeof(long) || type == typeof(long?)) { return (T)(object)statement.GetInteger(name); }
            if (type == typeof(double) || type == typeof(double?)) { return (T)(object)statement.GetFloat(name); }
            if (type == typeof(float) || type == typeof(float?)) { return (T)(object)Convert.ToSingle(statement.GetFloat(name)); }
            if (type == typeof(TimeSpan) || type == typeof(TimeSpan?)) { return (T)(object)new TimeSpan(statement.GetInteger(name)); }
            // Nullable enum types fail IsEnum and fall through to the throw.
            if (type.IsEnum) { return (T)Enum.ToObject(type, statement.GetInteger(name)); }
            if (type == typeof(uint) || type == typeof(uint?)) { return (T)(object)Convert.ToUInt32(statement.GetInteger(name)); }
            if (type == typeof(decimal) || type == typeof(decimal?)) { return (T)(object)Convert.ToDecimal(statement.GetFloat(name)); }
            if (type == typeof(byte) || type == typeof(byte?)) { return (T)(object)Convert.ToByte(statement.GetInteger(name)); }
            if (type == typeof(ushort) || type == typeof(ushort?)) { return (T)(object)Convert.ToUInt16(statement.GetInteger(name)); }
            if (type == typeof(short) || type == typeof(short?)) { return (T)(object)Convert.ToInt16(statement.GetInteger(name)); }
            if (type == typeof(sbyte) || type == typeof(sbyte?)) { return (T)(object)Convert.ToSByte(statement.GetInteger(name)); }
            if (type == typeof(byte[])) { return (T)(object)statement.GetBlob(name); }
            throw new NotSupportedException("Don't know how to read " + type);
        }


        /// <summary>
        /// Parameter i binds to SQLite position i + 1; for example, BindAll(id, 5) binds ?1 to id
        /// and ?2 to 5. Dates are always written as text here, so reads should leave
        /// storeDateTimeAsTicks false.
        /// </summary>
        public static void BindAll(this ISQLiteStatement stmt, params object[] parameters)
        {
            for (var i = 0; i < parameters.Length; i++)
            {
                BindParameter(stmt, i + 1, parameters[i], false);
            }
        }

        /// <summary>
        /// Branches are tried in order and the first match picks the storage form; the ticks flag
        /// affects only DateTime and DateTimeOffset.
        /// </summary>
        static void BindParameter(ISQLiteStatement statement, int index, object value, bool storeDateTimeAsTicks)
        {
            if (value == null)
            {
                // A null value binds SQL NULL, which GetValue reads back as default(T).
                statement.Bind(index, null);
            }
            else
            {
                if (value is int)
                {
                    statement.Bind(index, (int)value);
                }
                else if (value is string)
                {
                    statement.Bind(index, (string)value);
                }
                else if (value is byte || value is ushort || value is sbyte || value is short)
                {
                    // Small integer types are widened to int.
                    statement.Bind(index, Convert.ToInt32(value));
                }
                else if (value is bool)
                {
                    // True is stored as 1, the one value GetValue reads as true.
                    statement.Bind(index, (bool)value ? 1 : 0);
                }
                else if (value is uint || value is long)
                {
                    // Both types are widened to 64 bits, so even the largest uint, 4294967295,
                    // fits.
                    statement.Bind(index, Convert.ToInt64(value));
                }
                else if (value is float || value is double || value is decimal)
                {
                    // A decimal is converted to double, so digits beyond double precision are
                    // lost.
                    statement.Bind(index, Convert.ToDouble(value));
                }
                else if (value is TimeSpan)
                {
                    // A TimeSpan is always stored as ticks, whatever the flag says, which matches
                    // how both GetValue overloads read it.
                    statement.Bind(index, ((TimeSpan)value).Ticks);
                }
                else if (value is DateTime)
                {
                    if (storeDateTimeAsTicks)
                    {
                        statement.Bind(index, ((DateTime)value).Ticks);
                    }
                    else
                    {
                        // The text form yyyy-MM-dd HH:mm:ss, in the invariant culture, drops
                        // fractional seconds and DateTimeKind.
                        statement.Bind(index, ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
                    }
                }
                else if (value is DateTimeOffset)
                {
                    // Neither form carries the offset. Ticks come from the clock time and are read
                    // back with a zero offset, and text is parsed back with DateTimeOffset.Parse.
                    if (storeDateTimeAsTicks) { statement.Bind(index, ((DateTimeOffset)value).Ticks); }
                    else { statement.Bind(index, ((DateTimeOffset)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)); }
                }
                else if (value.GetType().IsEnum)
                {
                    // An enum whose underlying value is outside the int range makes
                    // Convert.ToInt32 throw.
                    statement.Bind(index, Convert.ToInt32(value));
                }
                else if (value is byte[])
                {
                    statement.Bind(index, (byte[])value);
                }
                else if (value is Guid)
                {
                    // The default hyphenated text form is what GetValue's Guid constructor parses
                    // back.
                    statement.Bind(index, ((Guid)value).ToString());
                }
                else
                {
                    // Any other type, for example char, cannot be stored.
                    throw new NotSupportedException("Cannot store type: " + value.GetType());
                }
            }
        }
    }
}

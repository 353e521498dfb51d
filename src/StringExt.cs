/*
 * String helpers for key replacement, joining, URL escaping, unescaping, hex round-trips and UTC
 * date parsing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class StringExt
{
    public static string ReplaceValues(this string input, Dictionary<string, string> variables)
    {
        // Replacements run in dictionary order, each on the previous result, so a value that
        // contains a later key is replaced again. For example, "Hi {n}" with {n}→Bob gives "Hi
        // Bob".
        foreach (var replacement in variables)
        {
            input = input.Replace(replacement.Key, replacement.Value);
        }
        return input;
    }

    public static string Join(this IEnumerable<string> input, string separator)
    {
        return string.Join(separator, input.ToArray());
    }

    public static string[] ToStringArray(this string input)
    {
        var inputCharArray = input.ToCharArray();
        return inputCharArray.Select(inputChar => inputChar.ToString()).ToArray();
    }

    public static string WWWEscapeURL(this string input)
    {
        //Hack to prevent '+' occurrence in escaped url string
        return WWW.EscapeURL(input).Replace("+", "%20");
    }

    public static string Unescape(this string input)
    {
        if (String.IsNullOrEmpty(input))
        {
            return string.Empty;
        }
        return System.Text.RegularExpressions.Regex.Unescape(input);
    }

    public static string ToHexString(this string input)
    {
        string hexString = String.Empty;
        foreach (char inputHexChar in input)
        {
            int charCode = inputHexChar;
            // X2 pads to at least two uppercase digits, so 'A' (65) becomes "41", while a char
            // above 255 gives three or four digits.
            hexString += charCode.ToString("X2");
        }
        return hexString;
    }

    public static string FromHexString(this string input)
    {
        string convertedString = String.Empty;
        char[] charsToConver = input.ToCharArray();
        // Reads two digits per char. An odd trailing digit is ignored, and a non-hex digit makes
        // Convert.ToInt32 throw FormatException.
        for (int i = 0; i <= charsToConver.Length - 2; i += 2)
        {
            string convertStep = charsToConver[i].ToString() + charsToConver[i + 1].ToString();
            int intValue = Convert.ToInt32(convertStep, 16);
            convertedString += Convert.ToChar(intValue);
        }
        return convertedString;
    }

    public static DateTime ToDateTimeUTC(this string input, string format = "yyyy-MM-dd HH:mm:ss")
    {
        if (String.IsNullOrEmpty(input))
        {
            // Empty input maps to DateTime.MinValue. Otherwise the text must match format exactly,
            // and AssumeUniversal treats it as UTC, so ToUniversalTime keeps the clock value and
            // marks it Utc.
            return DateTime.MinValue;
        }
		return DateTime.ParseExact(input, format, CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal).ToUniversalTime();
    }
}

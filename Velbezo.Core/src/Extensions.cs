/*
 * String extension helpers for user text: one makes decimal input use a dot, and the other
 * upper-cases text and strips a fixed set of accents.
 */
using Velbezo.Core.Localization;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using System;

namespace Velbezo.Core
{
    public static class Extensions
    {
        public static string ToDoubleString(this string value)
        {
            // For example, "0,5" becomes "0.5"; every comma is replaced, so "1,000,5" becomes
            // "1.000.5".
            return value.Replace(",", ".");
        }

        public static string RemoveSpecialChars(this string value)
        {
            // Upper-casing runs first, so only capital forms need mapping: "łódź" becomes "LODZ".
            // Letters not listed, such as Ñ, stay as they are.
            return value.ToUpper().Replace("Ą", "A").Replace("Ć", "C").Replace("Ę", "E").Replace("Ł", "L").Replace("Ó", "O").Replace("Ś", "S").Replace("Ź", "Z").Replace("Ż", "Z").Replace("Ń", "N")
                .Replace("Ý", "Y")
                .Replace("Ž", "Z")
                .Replace("Á", "A")
                .Replace("É", "E")
                .Replace("Č", "C")
                .Replace("Ä", "A")
                .Replace("Š", "S")
                .Replace("Ř", "R")
                .Replace("ß", "S")
                .Replace("Ü", "U")
                .Replace("Ě", "E")
                .Replace("Í", "I")
                .Replace("Ú", "U")
                .Replace("Ø", "O")
                .Replace("Å", "A")
                .Replace("Ö", "O")
                .Replace("Ë", "E");
        }
    }
}

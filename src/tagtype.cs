/*
 * Flags enum giving each tag type its own bit, plus extension methods that map a type to its
 * display string and back through one shared dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quabera
{
    [Flags]
    public enum TagType : UInt32
    {
        Pcf7930 = 0x00000001,
        Hitag1 = 0x00000002,
        Unique = 0x00000004,
        Titan = 0x00000008,
        Hitag2 = 0x00000080,
        ICode = 0x00000200,
        Iso15693 = 0x00000800,
        Iso11784 = 0x00001000,
        Gen2 = 0x00040000,
        Mode3 = 0x04000000,
    }

    public static class TagTypeMethods
    {
        public static string GetDisplayString(this TagType tagType)
        {
            // Searches the dictionary by value. A type with no entry, such as a combination of
            // flags, yields null.
            return tagTypeDict.FirstOrDefault(t => t.Value == tagType).Key;
        }

        public static TagType GetTagTypeFromDisplayString(string displayStr)
        {
            // An unknown display string throws KeyNotFoundException.
            return tagTypeDict[displayStr];
        }

        /// <summary>
        /// Unique and Titan use their enum names as display strings, and every other entry uses
        /// fixed text.
        /// </summary>
        static Dictionary<string, TagType> tagTypeDict = new Dictionary<string, TagType>()
        {
            {"PCF7930", TagType.Pcf7930},
            {"Hitag 1", TagType.Hitag1},
            {TagType.Unique.ToString(), TagType.Unique},
            {TagType.Titan.ToString(), TagType.Titan},
            {"Hitag 2", TagType.Hitag2},
            {"I*Code 1", TagType.ICode},
            {"ISO 15693", TagType.Iso15693},
            {"ISO 11784", TagType.Iso11784},
            {"EPC Class 1 Gen. 2", TagType.Gen2},
            {"ISO 18000-3 Mode 3", TagType.Mode3},
        };
    }
}

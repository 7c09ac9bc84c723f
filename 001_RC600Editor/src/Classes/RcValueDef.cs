/*
 * Describes how a numeric setting is bounded and shown: a map from raw integers to display text,
 * optional per-value tags, a minimum, maximum and default, and a bitwise flag. One constructor
 * takes the map directly. The other reads an XML element, which either lists display values one by
 * one or gives a MinValue..MaxValue range for which text is generated, with a few names getting
 * special text. Exceptions while building the map are stored in LastException rather than thrown,
 * and afterwards the bounds and default are still read from the element or derived from the keys
 * that were added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

namespace RC600_Editor.Classes;

public struct RcValueDef
{
    /// <summary>A definition made in code from its value pairs: the range runs over their keys.</summary>
    public RcValueDef(string name, Dictionary<int, string> valuePairs, int defaultValue)
    {
        Name = name;
        ValuePairs = valuePairs;
        Tags = [];
        // Keys.Min and Keys.Max throw InvalidOperationException on an empty dictionary, so
        // valuePairs needs at least one entry; Tags stays empty here, unlike the XML constructor,
        // which adds one tag per key.
        MinValue = valuePairs.Keys.Min();
        MaxValue = valuePairs.Keys.Max();
        DefaultValue = defaultValue;
        IsBitwise = false;
        oob = null;
    }

    public RcValueDef(XElement el)
    {
        MinValue = 0;
        MaxValue = 0;
        DefaultValue = 0;

        Name = el.Element("Name")?.Value;
        ValuePairs = [];
        Tags = [];

        try
        {
            // An explicit DisplayValues list takes precedence over a range, and the range branch
            // generates text only when both MinValue and MaxValue elements exist.
            if (el.Elements("DisplayValues").Any())
            {
                var maxVal = -1;
                var index = -1;
                foreach (var e in el.Element("DisplayValues")?.Elements())
                {
                    // A child with any attribute takes its key from the key attribute, and
                    // Convert.ToInt32 turns a missing key into 0. A child without attributes takes
                    // the previous key plus one: children with key="5", none and none give keys 5,
                    // 6 and 7, and with no attributes at all the keys run 0, 1, 2 because index
                    // starts at -1.
                    if (e.HasAttributes) index = Convert.ToInt32(e.Attribute("key")?.Value);
                    else index++;

                    // A repeated key makes Add throw; the catch below records the exception, and
                    // the remaining children are not read.
                    ValuePairs.Add(index, e.Value);
                    maxVal = Math.Max(index, maxVal);
                    string tag = null;
                    if (e.Attribute("tag") != null) tag = e.Attribute("tag")?.Value;
                    Tags.Add(index, tag);
                }

                MaxValue = maxVal;
            }
            else
            {
                var minVal = el.Element("MinValue")?.Value;
                if (minVal != null)
                {
                    MinValue = int.Parse(minVal);
                    var maxVal = el.Element("MaxValue")?.Value;
                    if (maxVal != null)
                    {
                        MaxValue = int.Parse(maxVal);
                        string suffix = string.Empty;
                        if (el.Elements("Suffix").FirstOrDefault() != null)
                            suffix = el.Element("Suffix")?.Value;

                        // Decimal, Tempo and any name ending in Decimal1-10 show the raw value
                        // divided by ten. With suffix "s", 25 becomes "2.5s", and the decimal
                        // separator follows the current culture because interpolation formats with
                        // it.
                        switch (Name)
                        {
                            case "Decimal":
                            case "Tempo":
                                for (var i = MinValue; i <= MaxValue; i++)
                                {
                                    var val = (decimal)i / 10;
                                    ValuePairs.Add(i, $"{val}{suffix}");
                                    Tags.Add(i, null);
                                }

                                break;
                            default:
                                if (Name != null && Name.EndsWith("Decimal1-10"))
                                {
                                    for (var i = MinValue; i <= MaxValue; i++)
                                    {
                                        var val = (decimal)i / 10;
                                        ValuePairs.Add(i, $"{val}{suffix}");
                                        Tags.Add(i, null);
                                    }

                                    break;
                                }
                                else
                                {
                                    switch (Name)
                                    {
                                        // For these delay names, raw values above 11 are
                                        // milliseconds offset by 11, so 12 shows "1mS" and 111
                                        // shows "100mS"; values 1 to 11 name note lengths, and the
                                        // suffix is not used.
                                        case "DelayTime2000":
                                        case "DelayTime1000":

                                            for (var i = MinValue; i <= MaxValue; i++)
                                            {
                                                if (i > 11)
                                                {
                                                    ValuePairs.Add(i, $"{i - 11}mS");
                                                    Tags.Add(i, null);
                                                }
                                                else
                                                {
                                                    switch (i)
                                                    {
                                                        case 1:
                                                            ValuePairs.Add(i, "1/32 note (1/8 beat)");
                                                            break;
                                                        case 2:
                                                            ValuePairs.Add(i, "1/16 note (1/4 beat)");
                                                            break;
                                                        case 3:
                                                            ValuePairs.Add(i, "1/8 note triplet (1/3 beat)");
                                                            break;
                                                        case 4:
                                                            ValuePairs.Add(i, "dotted 1/16 note (3/8 beat)");
                                                            break;
                                                        case 5:
                                                            ValuePairs.Add(i, "1/8 note (1/2 beat)");
                                                            break;
                                                        case 6:
                                                            ValuePairs.Add(i, "1/4 note triplet (2/3 beat)");
                                                            break;
                                                        case 7:
                                                            ValuePairs.Add(i, "dotted 1/8 note (3/4 beat)");
                                                            break;
                                                        case 8:
                                                            ValuePairs.Add(i, "1/4 note (1 beat)");
                                                            break;
                                                        case 9:
                                                            ValuePairs.Add(i, "whole note triplet (1 1/3 beats)");
                                                            break;
                                                        case 10:
                                                            ValuePairs.Add(i, "dotted 1/4 note (1 1/2 beats)");
                                                            break;
                                                        case 11:
                                                            ValuePairs.Add(i, "whole note (2 beats)");
                                                            break;
                                                    }

                                                    Tags.Add(i, null);
                                                }
                                            }

                                            break;
                                        // The top value of the range reads "Infinity", and each
                                        // lower value shows its plain number.
                                        case "FxRollRepeat":
                                            for (var i = MinValue; i <= MaxValue; i++)
                                            {
                                                ValuePairs.Add(i,
                                                    i == MaxValue ? "Infinity" : $"{i}");
                                                Tags.Add(i, null);
                                            }

                                            break;
                                        default:
                                            // Any other name shows each integer with the suffix
                                            // appended, so 3 with suffix "%" gives "3%".
                                            for (var i = MinValue; i <= MaxValue; i++)
                                            {
                                                ValuePairs.Add(i, $"{i}{suffix}");
                                                Tags.Add(i, null);
                                            }

                                            break;
                                    }
                                }

                                break;
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // A parse error or duplicate key ends the map early without stopping construction;
            // callers check LastException to learn of it.
            LastException = ex;
        }

        // IsBitwise is true only when an IsBitwise element exists and its text is true.
        // Convert.ToBoolean accepts true or false in any letter case and throws FormatException on
        // other text, and since this is outside the try, that exception leaves the constructor.
        IsBitwise = el.Elements("IsBitwise").Any() &&
                    Convert.ToBoolean(el.Element("IsBitwise")?.Value);

        // Explicit MinValue and MaxValue elements override the bounds. Otherwise the bounds come
        // from the smallest and largest keys added, which throws InvalidOperationException when no
        // key was added.
        if (el.Elements("MinValue").Any())
        {
            var minVal = el.Element("MinValue")?.Value;
            if (minVal != null) MinValue = int.Parse(minVal);
        }
        else
        {
            MinValue = ValuePairs.Keys.Min();
        }

        if (el.Elements("MaxValue").Any())
        {
            var maxVal = el.Element("MaxValue")?.Value;
            if (maxVal != null) MaxValue = int.Parse(maxVal);
        }
        else
        {
            MaxValue = ValuePairs.Keys.Max();
        }

        if (el.Elements("DefaultValue").Any())
        {
            var defaultVal = el.Element("DefaultValue")?.Value;
            if (defaultVal != null) DefaultValue = int.Parse(defaultVal);
        }
        else
        {
            // Without a DefaultValue element, the default is the minimum.
            DefaultValue = MinValue;
        }
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private Exception oob;

    /// <summary>
    /// Because RcValueDef is a struct, setting LastException on one copy leaves other copies
    /// unchanged, while the ValuePairs and Tags dictionaries are shared references among copies.
    /// </summary>
    public Exception LastException
    {
        readonly get => oob;
        set => oob = value;
    }

    public int MinValue { get; }
    public int MaxValue { get; }
    public int DefaultValue { get; }
    public bool IsBitwise { get; }
    public string Name { get; }
    public Dictionary<int, string> Tags { get; }
    public Dictionary<int, string> ValuePairs { get; }
}

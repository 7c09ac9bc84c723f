/*
 * Reads values out of backup XML text and splices new text into it, mostly by case-insensitive
 * string searches rather than by parsing whole documents. GetFragment and ReplaceFragment find a
 * span that runs from a start marker through an end marker, optionally searching only after an
 * anchor string. GetElement parses a small span so its children and attributes can be read.
 * GetHardwareName, GetMemoryId and GetName each read a whole file and pull out one value.
 * ReplaceABCDFragment narrows its search in stages before it replaces a span.
 */
using System.Xml.Linq;
using RC600_Editor.Services;


namespace RC600_Editor.Classes;

internal static class XmlHelper
{
    internal static XElement? GetElement(string xmlFrag, string elementName)
    {
        try
        {
            var xml = XElement.Parse(xmlFrag);
            // DescendantsAndSelf includes the root, so a fragment whose root is the wanted element
            // is matched too; yields null when no element has that name.
            var result = xml.DescendantsAndSelf(elementName).FirstOrDefault();
            return result;
        }
        catch (System.Xml.XmlException ex)
        {
            // Only XmlException is caught here, so a malformed fragment is logged and gives null.
            CommonObjectService.LogError($"Failed to parse XML fragment for element '{elementName}'", ex);
            return null;
        }
    }

    /// <summary>
    /// Returns the span including both markers, or an empty string if either marker is not found;
    /// for "a&lt;NAME&gt;x&lt;/NAME&gt;b" with "&lt;NAME&gt;" and "&lt;/NAME&gt;" the result is
    /// "&lt;NAME&gt;x&lt;/NAME&gt;".
    /// </summary>
    internal static string GetFragment(string xml, string startString, string endString, string? startNode = null)
    {
        int startPos;
        if (string.IsNullOrWhiteSpace(startNode))
        {
            startPos = xml.IndexOf(startString, StringComparison.InvariantCultureIgnoreCase);
        }
        else
        {
            // The anchor makes startString count only from its first match at or after startNode.
            startPos = xml.IndexOf(startNode, StringComparison.InvariantCultureIgnoreCase);
            if (startPos != -1)
                startPos = xml.IndexOf(startString, startPos, StringComparison.InvariantCultureIgnoreCase);
        }
        if (startPos == -1)
            return string.Empty;
        var fragmentSection = xml.Substring(startPos);
        var endPos = fragmentSection.IndexOf(endString, StringComparison.InvariantCultureIgnoreCase);
        if (endPos == -1)
            return string.Empty;
        // endPos is relative to fragmentSection, and adding the marker length keeps the end marker
        // in the result.
        var result = fragmentSection.Substring(0, endPos + endString.Length);
        return result;
    }

    internal static string? GetHardwareName(string sourceFileName)
    {
        try
        {
            var backupSongFullText = File.ReadAllText(sourceFileName);
            var structurePos = backupSongFullText.IndexOf("<database ", StringComparison.InvariantCultureIgnoreCase);
            // The first '>' after "<database ", plus one, gives the length of the whole opening
            // tag.
            var structurePos2 = backupSongFullText[structurePos..].IndexOf(">", StringComparison.Ordinal) + 1;
            // A closing tag is appended so the lone opening tag parses as an empty element whose
            // attributes can be read.
            var frag = backupSongFullText.Substring(structurePos, structurePos2) + "</database>";
            var structure = GetElement(frag, "database");

            var result = structure?.Attributes("name").FirstOrDefault()?.Value;
            return result;
        }
        catch (Exception ex)
        {
            CommonObjectService.LogError($"GetHardwareName failed for {sourceFileName}", ex);
            return string.Empty;
        }
    }

    internal static int GetMemoryId(string sourceFileName)
    {
        var backupSongFullText = File.ReadAllText(sourceFileName);
        var structurePos = backupSongFullText.IndexOf("<mem ", StringComparison.InvariantCultureIgnoreCase);
        var structurePos2 = backupSongFullText[structurePos..].IndexOf(">", StringComparison.Ordinal) + 1;
        var orgMemory = backupSongFullText.Substring(structurePos, structurePos2);
        // Strips the tag text down to the bare id; for example `<mem id="12">` becomes "12" and
        // then 12. There is no catch here, so read and conversion errors reach the caller.
        orgMemory = orgMemory.Replace("<mem id=\"", "").Replace("\"", "").Replace(">", "");
        var currentBackupMemoryId = Convert.ToInt32(orgMemory);
        return currentBackupMemoryId;
    }

    internal static string GetName(string sourceFileName)
    {
        try
        {
            var backupSongFullText = File.ReadAllText(sourceFileName);

            var nameFragment = XmlHelper.GetElement(XmlHelper.GetFragment(backupSongFullText, "<NAME>", "</NAME>"), "NAME");
            // Each child of NAME holds one character code, and the codes are joined in order: 72
            // and 105 give "Hi". If no NAME element is found, the exception that follows is caught
            // below and an empty string is returned.
            var name = nameFragment!.Elements().Select(el => int.Parse(el.Value))
                    .Aggregate(string.Empty, (current, asciiValue) => current + (char)asciiValue);
            var result = name.Trim();
            return result;
        }
        catch (Exception ex)
        {
            CommonObjectService.LogError($"GetName failed for {sourceFileName}", ex);
            return string.Empty;
        }
    }

    /// <summary>
    /// Uses the same search as GetFragment but returns xml with the whole span swapped for
    /// newContents. The input comes back unchanged when either marker is missing.
    /// </summary>
    internal static string ReplaceFragment(string xml, string startString, string endString, string startNode, string newContents)
    {
        int startPos;
        if (string.IsNullOrWhiteSpace(startNode))
        {
            startPos = xml.IndexOf(startString, StringComparison.InvariantCultureIgnoreCase);
        }
        else
        {
            startPos = xml.IndexOf(startNode, StringComparison.InvariantCultureIgnoreCase);
            if (startPos != -1)
                startPos = xml.IndexOf(startString, startPos, StringComparison.InvariantCultureIgnoreCase);
        }
        if (startPos == -1)
            return xml;
        var start = xml[..startPos];
        var fragmentSection = xml.Substring(startPos);

        var endPos = fragmentSection.IndexOf(endString, StringComparison.InvariantCultureIgnoreCase);
        if (endPos == -1)
            return xml;
        var end = fragmentSection[(endPos + endString.Length)..];

        var result = $"{start}{newContents}{end}";
        return result;
    }

    internal static string ReplaceABCDFragment(string xml, string startString, string endString, string startNode, string newContents, string rootNode)
    {
        int startPos;

        // Picks a closing tag that comes before the target section for this startNode and
        // rootNode; any other pair leaves finder empty.
        var finder = "";
        if (startNode == "A")
            finder = "</SETUP>";
        else if (startNode == "B" && rootNode == "ifx")
            finder = "</AD_REVERSE_REVERB>";
        else if (startNode == "C" && rootNode == "ifx")
            finder = "</BD_REVERSE_REVERB>";
        else if (startNode == "D" && rootNode == "ifx")
            finder = "</CD_REVERSE_REVERB>";
        else if (startNode == "B" && rootNode == "tfx")
            finder = "</AD_VINYL_FLICK>";
        else if (startNode == "C" && rootNode == "tfx")
            finder = "</BD_VINYL_FLICK>";
        else if (startNode == "D" && rootNode == "tfx")
            finder = "</CD_VINYL_FLICK>";

        // With an empty finder, IndexOf returns 0 and the length adds nothing, so the search
        // starts at the beginning.
        startPos = xml.IndexOf(finder, StringComparison.InvariantCultureIgnoreCase) + (finder ?? "").Length;

        var start = xml[..startPos];
        var fragmentSection = xml.Substring(startPos);

        // Moves past the first tag such as "<B>" after finder. This search is ordinal, so it is
        // case-sensitive.
        startPos = (startPos + fragmentSection.IndexOf("<" + startNode + ">")) + ("<" + startNode + ">").Length;

        start = xml[..startPos];
        fragmentSection = xml.Substring(startPos);

        var startStringPos = fragmentSection.IndexOf(startString, StringComparison.InvariantCultureIgnoreCase);
        if (startStringPos == -1)
            return xml;
        // startStringPos is relative to fragmentSection, so adding startPos turns it back into an
        // offset in xml.
        startPos = startPos + startStringPos;
        start = xml[..startPos];
        fragmentSection = xml.Substring(startPos);

        var endPos = fragmentSection.IndexOf(endString, StringComparison.InvariantCultureIgnoreCase);
        if (endPos == -1)
            return xml;
        // The end markers are dropped with the rest of the span, so newContents must supply them
        // if they are needed.
        var end = fragmentSection[(endPos + endString.Length)..];

        var result = $"{start}{newContents}{end}";
        return result;
    }
}

/*
 * Stores a text of custom properties and keeps a numeric id in step with it: each assignment to
 * the property string parses the id again from its a_id tag.
 */
using System.Text.RegularExpressions;
using UnityEngine;

public class CustomPropertyData : MonoBehaviour
{
    public int id;
    public UncertaintyType uncertaintyType;


    private string _customPropertyString;

    public string CustomPropertyString
    {
        get => _customPropertyString;
        set
        {
            _customPropertyString = value;
            id = ParseIdFromPropertyString(_customPropertyString);
        }
    }

    //---------------
    // PRIVATE METHODS
    //---------------
    private int ParseIdFromPropertyString(string text)
    {
        Regex r = new Regex("a_id=(?<id>[0-9]+)");
        MatchCollection matches = r.Matches(text);

        // No match or more than one match was found
        if (matches.Count == 0 || matches.Count > 1)
        {
            Debug.LogError("Error! No match found or more than one a_id tag found. No ID set.");
            return -1;
        }
        // Only a single tag is accepted: "x a_id=42" gives 42, while no tag or "a_id=1 a_id=2"
        // gives -1.
        return (int.Parse(matches[0].Groups["id"].Value));
    }
}

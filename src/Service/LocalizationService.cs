/*
 * Fills a player-facing template string by replacing each {index.Type} placeholder with text drawn
 * from the argument at that index. GetParameterStringValue turns that argument into text according
 * to the parameter type. The key itself is the template, and no lookup is made. Text outside
 * placeholders is copied unchanged, and a malformed placeholder is reported with Debug.LogError.
 */
using UnityEngine;
using System.Text;
using Assets.Scripts.Components;
using Assets.Scripts.Components.Catalog;

namespace Assets.Scripts.Service
{
  /// <summary>
  /// Singleton service for localizing strings that are visible to the player.
  /// The way it works is it takes a string with curly braces and pulls values in from passed in objects based on the type you pass in.
  /// </summary>
  public class LocalizationService : MonoBehaviour, IService
  {
    public string CurrentSelectedLanguage = "EN-US";

    private const char kBracketOpen = '{';
    private const char kBracketClose = '}';
    private const char kIndexSeparator = '.';

    public LocalizationService()
    {
    }

    // IService methods
    public void ServiceInit()
    {
    }

    public void ServiceStart()
    {
    }

    /// <summary>
    /// Only the "Name" type is handled. A string comes back as is. A GameObject yields its
    /// CharacterDescriptionComponent FullName if it has one, otherwise its catalog LocalizedName.
    /// Anything else, or an unknown type (which is logged), yields null, and LocalizeString then
    /// inserts nothing for that placeholder.
    /// </summary>
    public string GetParameterStringValue(string paramType, object obj)
    {
      switch (paramType)
      {
        case "Name":
        {
          string str = obj as string;
          if (str != null)
          {
            return str;
          }
          GameObject gameObject = obj as GameObject;
          if (gameObject != null)
          {
            CharacterDescriptionComponent characterDescriptionComponent = gameObject.GetComponent<CharacterDescriptionComponent>();
            if (characterDescriptionComponent != null)
            {
              return characterDescriptionComponent.FullName;
            }
            CatalogData catalog = Services.Catalog.GetCatalog(gameObject);
            if (catalog != null)
            {
              return catalog.LocalizedName;
            }
          }
        }
        break;

        default:
          Debug.LogError("Unknown localization parameter type " + paramType);
          break;
      }

      return null;
    }

    public string LocalizeString(string key, params object[] objs)
    {
      string baseString = key;
    
      // Used StringBuilder here to reduce the amount of garbage generated with boatloads of strings.
      var returnString = new StringBuilder();

      // Worked example: "Hello {0.Name}!" with objs[0] = "Bob" gives open 6 and close 13. "Hello "
      // is copied, "0.Name" splits into index 0 and type Name, and "Bob" is appended. The
      // remainder becomes "!", no braces are left, and the result is "Hello Bob!".
      int bracketOpenIdx = baseString.IndexOf(kBracketOpen);
      int bracketCloseIdx = baseString.IndexOf(kBracketClose);

      // If a closing brace comes before the first opening brace, the loop stops, and that text and
      // everything after it is copied verbatim by the final Append.
      while (bracketOpenIdx >= 0 && bracketCloseIdx >= 0 && bracketCloseIdx > bracketOpenIdx)
      {
        if (bracketOpenIdx > 0)
        {
          returnString.Append(baseString.Substring(0, bracketOpenIdx));
        }

        string locParamStr = baseString.Substring(bracketOpenIdx + 1, bracketCloseIdx - bracketOpenIdx - 1);
        // Anything other than exactly one dot, such as "0" or "0.a.b", fails the length check, and
        // its inner text is copied without the braces.
        string[] indexNamePair = locParamStr.Split(kIndexSeparator);

        if (indexNamePair.Length == 2)
        {
          int idx = -1;
          if (int.TryParse(indexNamePair[0], out idx))
          {
            // An out-of-range or unparseable index logs an error and drops the placeholder from
            // the output entirely.
            if (idx < 0 || idx >= objs.Length)
            {
              Debug.LogError("Index out of range of passed in parameters! index: " + idx);
            }
            else
            {
              string paramStr = GetParameterStringValue(indexNamePair[1], objs[idx]);
              if (paramStr != null)
              {
                returnString.Append(paramStr);
              }
            }
          }
          else
          {
            Debug.LogError("Failed to parse int index from " + indexNamePair[0]);
          }     
        }
        else
        {
          Debug.LogError("Could not parse loc parameter " + locParamStr + " into an index and string name pair");
          returnString.Append(locParamStr);
        }

        // Cutting past the closing brace makes the next search start after this placeholder. When
        // the brace was the last character, nothing remains and the loop ends.
        if (bracketCloseIdx + 1 < baseString.Length)
        {
          baseString = baseString.Substring(bracketCloseIdx + 1);
          bracketOpenIdx = baseString.IndexOf(kBracketOpen);
          bracketCloseIdx = baseString.IndexOf(kBracketClose);
        }
        else
        {
          bracketOpenIdx = -1;
          bracketCloseIdx = -1;
          baseString = string.Empty;
        }
      }

      returnString.Append(baseString);

      return returnString.ToString();
    }
  }
}
